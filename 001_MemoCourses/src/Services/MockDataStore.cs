using System.Collections.Generic;
using System.Threading.Tasks;
using MemoCourses.Models;

namespace MemoCourses.Services
{
    /// <summary>
    /// Item store held in memory, empty at start; App registers it with the DependencyService.
    /// </summary>
    public class MockDataStore : IDataStore<Item>
    {
        readonly List<Item> items = new List<Item>();

        public Task<bool> AddItemAsync(Item item)
        {
            items.Add(item);
            return Task.FromResult(true);
        }

        public Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            return Task.FromResult<IEnumerable<Item>>(items.ToArray());
        }
    }
}
