using hyjiacan.py4n;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace 语文学习助手.Models
{
    /// <summary>
    /// One lesson of a unit with its word lists: 识字表 (ReadingWords), 写字表 (WritingWords) and
    /// 日积月累 (Accumulation).
    /// </summary>
    public class Lesson
    {
        public string Id { get; set; }
        public string UnitName { get; set; }
        public string LessonName { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string ReadingWords { get; set; }
        public string WritingWords { get; set; }
        public string Accumulation { get; set; }

        [JsonIgnore]
        public string Level0Words => WritingWords;
        [JsonIgnore]
        public string Level1Words => ReadingWords;

        /// <summary>
        /// Every distinct Hanzi of the reading words, the writing words and the content.
        /// </summary>
        [JsonIgnore]
        public string Level2Words
        {
            get
            {
                var set = new HashSet<char>((ReadingWords + WritingWords + Content).Where(PinyinUtil.IsHanzi));
                return new string(set.ToArray());
            }
        }
    }
}
