// Stand-in of Android.Speech.Tts.TextToSpeech (Mono.Android): the engine is ready at once (OnInit
// through the UI queue) and speaking prints "SPEAK: text".
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Stopped = -2,
        Error = -1,
        Success = 0,
    }

    public enum QueueMode
    {
        Flush = 0,
        Add = 1,
    }

    public enum LanguageAvailableResult
    {
        NotSupported = -2,
        MissingData = -1,
        Available = 0,
        CountryAvailable = 1,
        CountryVarAvailable = 2,
    }

    public partial class TextToSpeech : Java.Lang.Object
    {
        public partial interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        bool shutdown;

        public TextToSpeech(Context context, IOnInitListener listener)
        {
            if (listener != null)
            {
                DeviceHost.Post(() => listener.OnInit(OperationResult.Success));
            }
        }

        public TextToSpeech(Context context, IOnInitListener listener, string engine) : this(context, listener) { }

        public bool IsSpeaking => false;

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            if (shutdown)
            {
                return OperationResult.Error;
            }
            DeviceHost.Output("SPEAK: " + text);
            return OperationResult.Success;
        }

        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params) => Speak(text, queueMode, (Bundle)null, null);

        public LanguageAvailableResult SetLanguage(Java.Util.Locale loc) => LanguageAvailableResult.Available;

        public OperationResult SetPitch(float pitch) => OperationResult.Success;

        public OperationResult SetSpeechRate(float speechRate) => OperationResult.Success;

        public OperationResult Stop() => OperationResult.Success;

        public void Shutdown() => shutdown = true;
    }
}
