/*
 * Holds a book's units and turns them into a JSON string, a short briefing and three merged
 * character sets. Units is the one source for all of these. BooksContent serializes it on each
 * read and replaces it on write. Briefing and the LevelNWords properties build strings from it and
 * keep them in private fields once they are non-empty.
 */
using hyjiacan.py4n;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace 语文学习助手.Models
{
    public class ShowBooks
    {
        public string BooksType { get; set; } = "";
        public string BooksName { get; set; } = "";
        private string briefing = "";
        private string _booksContent= "";
        public string Remark { get; set; } = "";

        /// <summary>
        /// This is a public field, so callers may replace or edit it; the BooksContent getter turns
        /// a null here into an empty set before serializing.
        /// </summary>
        public HashSet<Unit> Units = new HashSet<Unit>();

        private string level0Words = "";
        private string level1Words = "";
        private string level2Words = "";

        public ShowBooks()
        {
        }
        public string BooksContent
        {
            get
            {
                if (Units == null) { Units = new HashSet<Unit>(); }
                try
                {
                    // Serialized again on every read, so the result tracks the current Units; if
                    // serialization throws, the previous string is returned.
                    _booksContent = JsonConvert.SerializeObject(Units);
                }
                catch (Exception)
                {
                }
                return _booksContent;
            }
            set
            {
                HashSet<Unit>? units = null;
                try
                {
                    // Malformed JSON, or the literal "null", leaves units null, and it falls to an
                    // empty set below.
                    units = JsonConvert.DeserializeObject<HashSet<Unit>?>(value);
                }
                catch (Exception)
                {
                }
                if(units == null) { units = new HashSet<Unit>(); }
                Units = units;
                // Keeps the raw input even when it failed to parse; the next get overwrites it
                // with the serialized set.
                _booksContent = value;
            }
        }

        public string Briefing
        {
            get
            {
                // Cached once built, so units added later do not show until briefing is empty; a
                // book with no unit names recomputes each time.
                if (string.IsNullOrEmpty(briefing))
                {
                    // At most six units are listed. With eight units named A to H, the result is A
                    // to F on separate lines, then a line with "...".
                    int maxUnits = 6;
                    int count = 0;
                    foreach (Unit u in Units)
                    {
                        if (count >= maxUnits)
                        {
                            // If the first six names were all empty, nothing is listed and no
                            // "..." is added.
                            if (string.IsNullOrEmpty(briefing)) { break; }
                            briefing = briefing + System.Environment.NewLine + "...";
                            break;
                        }
                        // An empty unit name adds no line break but still counts toward the six.
                        if (!string.IsNullOrEmpty(briefing) && !string.IsNullOrEmpty(u.UnitName)) { briefing = briefing + System.Environment.NewLine; }
                        briefing = briefing + u.UnitName;
                        count++;
                    }
                }
                return briefing;
            }
        }


        public string Level0Words
        {
            get
            {
                if (string.IsNullOrEmpty(level0Words))
                {
                    // The set union drops characters repeated across units, and the built string
                    // follows the HashSet's order, not the unit order.
                    HashSet<char> set = new HashSet<char>();
                    foreach (Unit u in Units)
                    {
                        set.UnionWith(u.Level0Words);
                    }
                    level0Words = new string(set.ToArray());
                }
                return level0Words;
            }
        }

        public string Level1Words
        {
            get
            {
                if (string.IsNullOrEmpty(level1Words))
                {
                    HashSet<char> set = new HashSet<char>();
                    foreach (Unit u in Units)
                    {
                        set.UnionWith(u.Level1Words);
                    }
                    level1Words = new string(set.ToArray());
                }
                return level1Words;
            }
        }
        
        public string Level2Words
        {
            get
            {
                // Same merge over each unit's Level2Words; an empty result is built again on each
                // read.
                if (string.IsNullOrEmpty(level2Words))
                {
                    HashSet<char> set = new HashSet<char>();
                    foreach (Unit u in Units)
                    {
                        set.UnionWith(u.Level2Words);
                    }
                    level2Words = new string(set.ToArray());
                }
                return level2Words;
            }
        }


    }
}
