using Xamarin.Forms;
using 语文学习助手.Services;

namespace 语文学习助手.Models
{
    /// <summary>
    /// A word of two or more characters.
    /// </summary>
    public class Word
    {
        public Word(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public void Pronounce()
        {
            DependencyService.Get<ITextToSpeech>()?.Speak(Text);
        }
    }
}
