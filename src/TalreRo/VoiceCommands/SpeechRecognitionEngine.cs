namespace TalreRo.VoiceCommands
{
    /// <summary>
    /// On-phone speech recognition. It is off (VoiceCommandsTabManager.ENABLE_VOICE_ENGING) and only
    /// declared: voice commands reach the app from the watch (VoiceCommandsTabManager.OnMessageReceived).
    /// </summary>
    internal class SpeechRecognitionEngine
    {
    }
}
