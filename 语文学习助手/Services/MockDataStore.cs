/*
 * Loads one fixed subject and grade of books from RestfulAPI, keeps them in memory, and indexes
 * their units and lessons by ids it generates itself. Every public getter first awaits EnsureData,
 * which fetches once and then reuses the cache unless a refresh is forced. Each load gives units
 * and lessons fresh GUID ids, so ids handed out earlier stop resolving once a reload has replaced
 * the dictionaries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using 语文学习助手.Models;

namespace 语文学习助手.Services
{
    public class MockDataStore : IDataStore<Unit, Lesson, ShowBooks>
    {
        /// <summary>
        /// Null until a load produces books; the getters read it through a null-coalescing fallback
        /// to an empty set.
        /// </summary>
        HashSet<ShowBooks> books;
        Dictionary<string, Unit> unitDictionary = new Dictionary<string, Unit>();
        Dictionary<string, Lesson> lessonDictionary = new Dictionary<string, Lesson>();

        public MockDataStore()
        {
        }

        string InnerData = "";
        private async Task EnsureData(bool ForceRefresh = false)
        {
            // The cache counts as filled only when books holds at least one book, so a load that
            // yields none is fetched again on the next call.
            if ((books != null && books.Count > 0) && !ForceRefresh)
                return;
            // Clearing books before the fetch leaves no old books after a failed or empty
            // response, but the unit and lesson dictionaries keep their old entries until a
            // non-empty response replaces them.
            books = null;
            InnerData = await RestfulAPI.instance.FetchBooks("语文", "一年级");

            if (String.IsNullOrEmpty(InnerData))
                return;

            unitDictionary = new Dictionary<string, Unit>();
            lessonDictionary = new Dictionary<string, Lesson>();
            try
            {
                var fetched = JsonConvert.DeserializeObject<List<ShowBooks>>(InnerData);

                if (fetched != null)
                {
                    books = new HashSet<ShowBooks>();
                    foreach (var b in fetched)
                    {
                        foreach (var unit in b.Units)
                        {
                            // Ids come from Guid.NewGuid rather than from the fetched data, so
                            // each key is new and the Add calls below meet no duplicate key.
                            unit.Id = Guid.NewGuid().ToString();
                            unitDictionary.Add(unit.Id, unit);
                            foreach (var lesson in unit.Lessons)
                            {
                                lesson.Id = Guid.NewGuid().ToString();
                                lessonDictionary.Add(lesson.Id, lesson);
                            }
                        }
                        books.Add(b);
                    }
                }
            }
            catch (Exception ex)
            {
                // A parse failure is only logged. books may then remain null, and GetBooksAsync
                // returns an empty set for it.
                LANVONEX.Logger.Instance.Log(ex.Message + ":" + ex.StackTrace);
            }
        }



        public async Task<Lesson> GetLessonAsync(string id)
        {
            await EnsureData();
            return await Task.Run(() =>
            {
                if (lessonDictionary.ContainsKey(id))
                {
                    return lessonDictionary[id];
                }

                return null;
            });
        }
        public async Task<Unit> GetUnitAsync(string id)
        {
            await EnsureData();
            return await Task.Run(() =>
            {
                if (unitDictionary.ContainsKey(id))
                {
                    return unitDictionary[id];
                }

                return null;
            });
        }

        /// <summary>
        /// The loop keeps the last book whose BooksName equals value. If none matches and value is
        /// non-empty, the result is a new ShowBooks named value that is not added to books; for a
        /// null or empty value it is a blank ShowBooks.
        /// </summary>
        public async Task<ShowBooks> GetBookbyValueAsync(string value)
        {
            await EnsureData();
            ShowBooks result = new ShowBooks();
            return await Task.Run(() =>
            {
                foreach (var book in books ?? new HashSet<ShowBooks>())
                {
                    if (book.BooksName == value)
                    {
                        result = book;
                    }
                }

                if (string.IsNullOrEmpty(result.BooksName) && !string.IsNullOrEmpty(value))
                {
                    result.BooksName = value;
                }

                return result;
            });
        }

        public async Task<IEnumerable<ShowBooks>> GetBooksAsync(bool forceRefresh = false)
        {
            await EnsureData(forceRefresh);
            // Returns the cached set itself, not a copy.
            return books ?? new HashSet<ShowBooks>();
        }
    }


}
