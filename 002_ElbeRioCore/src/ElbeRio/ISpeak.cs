/*
 * Declares the one member platform code implements to speak a message.
 */
namespace ElbeRio
{
    public interface ISpeak
    {
        void SpeakLanguageOrDefault(string message);
    }
}
