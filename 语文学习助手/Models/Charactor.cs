using hyjiacan.py4n;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using 语文学习助手.Services;

namespace 语文学习助手.Models
{
    /// <summary>
    /// One character to practise: the character, its tone-marked pinyin and the words it is found in.
    /// </summary>
    public class Charactor : INotifyPropertyChanged
    {
        public Charactor(char c)
        {
            charactor = c.ToString();
            tone = Pinyin4Net.GetPinyin(c, PinyinFormat.WITH_TONE_MARK).FirstOrDefault() ?? "";
        }

        public string charactor { get; }
        public string tone { get; }

        bool isShowTone;
        public bool IsShowTone
        {
            get => isShowTone;
            set { isShowTone = value; OnPropertyChanged(); }
        }

        bool isShowCharactor;
        public bool IsShowCharactor
        {
            get => isShowCharactor;
            set { isShowCharactor = value; OnPropertyChanged(); }
        }

        public void Pronounce()
        {
            DependencyService.Get<ITextToSpeech>()?.Speak(charactor);
        }

        List<Word> words = new List<Word>();

        /// <summary>
        /// Collects the words of two Hanzi side by side, one of them this character, found in
        /// content; with no content, in the lesson contents of the books in the data store.
        /// </summary>
        public async Task FillWords(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                var books = await DependencyService.Get<IDataStore<Unit, Lesson, ShowBooks>>().GetBooksAsync();
                content = string.Join("\n", (books ?? new ShowBooks[0]).SelectMany(b => b.Units).SelectMany(u => u.Lessons).Select(l => l.Content));
            }
            var found = new HashSet<string>();
            for (int i = 0; i + 1 < content.Length; i++)
            {
                string pair = content.Substring(i, 2);
                if (pair.Contains(charactor) && pair.All(PinyinUtil.IsHanzi))
                {
                    found.Add(pair);
                }
            }
            words = found.Select(w => new Word(w)).ToList();
        }

        /// <summary>
        /// One of the words found by FillWords at random, null when there is none.
        /// </summary>
        public Word GetRandomWord()
        {
            return words.Count == 0 ? null : words[new Random().Next(words.Count)];
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
