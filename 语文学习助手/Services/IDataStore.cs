/*
 * Asynchronous read contract that gets units and lessons by id and books by value or as a list,
 * generic over the three model types.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace 语文学习助手.Services
{
    public interface IDataStore<TUnit, TLesson, TBooks>
    {
        Task<TUnit> GetUnitAsync(string id);
        Task<TLesson> GetLessonAsync(string id);
        Task<TBooks> GetBookbyValueAsync(string value);
        Task<IEnumerable<TBooks>> GetBooksAsync(bool forceRefresh = false);
    }
}
