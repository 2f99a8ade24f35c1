/*
 * A textbook unit and its lessons, serialized with Newtonsoft.Json. The computed display and word
 * properties are JsonIgnore, so they are never written or read.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace 语文学习助手.Models
{
    public class Unit
    {
        public string Id { get; set; }
        public string UnitName { get; set; }
        public List<Lesson> Lessons { get; set; } = new List<Lesson>();

        /// <summary>
        /// The lesson names, one a line.
        /// </summary>
        [JsonIgnore]
        public string Briefing => string.Join(System.Environment.NewLine, Lessons.Select(l => l.LessonName));

        [JsonIgnore]
        public string Level0Words => Union(l => l.Level0Words);
        [JsonIgnore]
        public string Level1Words => Union(l => l.Level1Words);
        [JsonIgnore]
        public string Level2Words => Union(l => l.Level2Words);

        /// <summary>
        /// Merges one word list from every lesson into distinct characters, treating a null list as
        /// empty. For example, lessons "天地" and "地人" give 天, 地 and 人, in no guaranteed order.
        /// </summary>
        string Union(System.Func<Lesson, string> words)
        {
            HashSet<char> set = new HashSet<char>();
            foreach (Lesson l in Lessons)
            {
                set.UnionWith(words(l) ?? "");
            }
            return new string(set.ToArray());
        }
    }
}
