using Android.Content;
using Android.Speech.Tts;

namespace TalreRo.VoiceCommands
{
    /// <summary>
    /// Speaks the responses of voice commands through the phone's text-to-speech engine. Text asked
    /// for before the engine is ready is spoken once it is.
    /// </summary>
    public class TextToSpeechEngine : Java.Lang.Object, TextToSpeech.IOnInitListener
    {
        private TextToSpeech tts;
        private bool ready;
        private string pending;

        public event System.Action AfterInit;

        public TextToSpeechEngine(Context context)
        {
            tts = new TextToSpeech(context, this);
        }

        public void OnInit(OperationResult status)
        {
            ready = status == OperationResult.Success;
            if (ready && pending != null)
            {
                Speak(pending);
                pending = null;
            }
            AfterInit?.Invoke();
        }

        public void Speak(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (!ready)
            {
                pending = text;
                return;
            }
            tts.Speak(text, QueueMode.Flush, null, "VoiceResponse");
        }
    }
}
