using System.Collections.Generic;
using System.Threading.Tasks;

namespace MemoCourses.Services
{
    /// <summary>
    /// A store of items: add one, read them all.
    /// </summary>
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
