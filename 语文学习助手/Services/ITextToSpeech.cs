namespace 语文学习助手.Services
{
    /// <summary>
    /// Reads text aloud; each platform registers its own implementation in DependencyService.
    /// </summary>
    public interface ITextToSpeech
    {
        void Speak(string text);
    }
}
