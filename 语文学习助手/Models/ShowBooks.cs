using hyjiacan.py4n;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace 语文学习助手.Models
{
    /// <summary>
    /// One textbook; Units is the source of truth and BooksContent is its JSON form, while Briefing
    /// and the LevelNWords strings are cached on first read.
    /// </summary>
    public class ShowBooks
    {
        public string BooksType { get; set; } = "";
        public string BooksName { get; set; } = "";
        private string bf = "";
        private string _booksContent= "";
        public string Remark { get; set; } = "";

        public HashSet<Unit> Units = new HashSet<Unit>();

        private string l0w = "";
        private string l1w = "";
        private string l2w = "";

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
                    // A failed serialization is swallowed, so the getter then returns the last
                    // JSON it held.
                    _booksContent = JsonConvert.SerializeObject(Units);
                }
                catch (Exception)
                {
                }
                return _booksContent;
            }
            set
            {
                // Null, empty or malformed JSON all leave Units as an empty set instead of
                // throwing.
                HashSet<Unit>? us = null;
                try
                {
                    us = JsonConvert.DeserializeObject<HashSet<Unit>?>(value);
                }
                catch (Exception)
                {
                }
                if(us == null) { us = new HashSet<Unit>(); }
                Units = us;
                // The raw input is kept as given, but the next get replaces it with a fresh
                // serialization of Units.
                _booksContent = value;
            }
        }

        public string Briefing
        {
            get
            {
                // Cached once built, so units added later do not show until bf is empty; a book
                // with no unit names recomputes each time.
                if (string.IsNullOrEmpty(bf))
                {
                    int m = 6;
                    int n = 0;
                    foreach (Unit u in Units)
                    {
                        // Lists at most six units, then adds a trailing "..." line only if
                        // something was already written.
                        if (n >= m)
                        {
                            if (string.IsNullOrEmpty(bf)) { break; }
                            bf = bf + System.Environment.NewLine + "...";
                            break;
                        }
                        // Empty unit names add no line break, yet still count toward the six.
                        if (!string.IsNullOrEmpty(bf) && !string.IsNullOrEmpty(u.UnitName)) { bf = bf + System.Environment.NewLine; }
                        bf = bf + u.UnitName;
                        n++;
                    }
                }
                return bf;
            }
        }


        public string Level0Words
        {
            get
            {
                // Built once and kept; an empty result is rebuilt on every read. Characters appear
                // in set order, each once.
                if (string.IsNullOrEmpty(l0w))
                {
                    HashSet<char> set = new HashSet<char>();
                    foreach (Unit u in Units)
                    {
                        set.UnionWith(u.Level0Words);
                    }
                    l0w = new string(set.ToArray());
                }
                return l0w;
            }
        }

        public string Level1Words
        {
            get
            {
                if (string.IsNullOrEmpty(l1w))
                {
                    HashSet<char> set = new HashSet<char>();
                    foreach (Unit u in Units)
                    {
                        set.UnionWith(u.Level1Words);
                    }
                    l1w = new string(set.ToArray());
                }
                return l1w;
            }
        }
        
        public string Level2Words
        {
            get
            {
                if (string.IsNullOrEmpty(l2w))
                {
                    HashSet<char> set = new HashSet<char>();
                    foreach (Unit u in Units)
                    {
                        set.UnionWith(u.Level2Words);
                    }
                    l2w = new string(set.ToArray());
                }
                return l2w;
            }
        }


    }
}
