/*
 * Returns all HistPrix rows as an observable collection, using its own DatabaseHelperClass
 * instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    class ReadAllHistPrixList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<HistPrix> GetAllHistPrix()
        {
            return Db_Helper.ReadAllHistPrix();
        }
    }
}
