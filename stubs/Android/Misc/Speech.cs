// Stand-in of Android.Speech.Tts.TextToSpeech (Mono.Android): the engine is ready at once (OnInit
// through the UI queue) and speaking prints "SPEAK: text".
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

    public partial class TextToSpeech : Java.Lang.Object
    {
        public partial interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        public TextToSpeech(Context context, IOnInitListener listener)
        {
            if (listener != null)
            {
                DeviceHost.Post(() => listener.OnInit(OperationResult.Success));
            }
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            DeviceHost.Output("SPEAK: " + text);
            return OperationResult.Success;
        }
    }
}
