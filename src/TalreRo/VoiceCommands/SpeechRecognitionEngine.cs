namespace TalreRo.VoiceCommands
{
    /// <summary>
    /// On-phone speech recognition; raises the recognised sentence. Voice commands reach the app
    /// from the watch instead (VoiceCommandsTabManager.OnMessageReceived), so nothing starts it.
    /// </summary>
    internal class SpeechRecognitionEngine
    {
        public event System.Action<string> OnSpeechResult;
    }
}
