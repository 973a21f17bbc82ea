/*
 * Returns all Categotri rows as an observable collection, using its own DatabaseHelperClass
 * instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    public class ReadAllCategotriList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<Categotri> GetAllCategotri()
        {
            return Db_Helper.ReadAllCategotri();
        }
    }
}
