using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MemoCourses.Models;

namespace MemoCourses.Services
{
    /// <summary>
    /// Item store of the units page; App registers it with the DependencyService. Each item is a
    /// row of the Unit table (its Text the unit's UniteMesure), which the unit pickers read.
    /// </summary>
    public class MockDataStore : IDataStore<Item>
    {
        public async Task<bool> AddItemAsync(Item item)
        {
            return await App.Database.SaveUnitAsync(new Unit { UniteMesure = item.Text }) == 1;
        }

        public async Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            return (await App.Database.GetUnitAsync()).Select(u => new Item { Text = u.UniteMesure });
        }
    }
}
