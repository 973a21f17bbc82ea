/*
 * Returns all Unit rows as an observable collection, using its own DatabaseHelperClass instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    class ReadAllUnitList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<Unit> GetAllUnit()
        {
            return Db_Helper.ReadAllUnit();
        }
    }
}
