/*
 * Returns all HistPaniers rows as an observable collection, using its own DatabaseHelperClass
 * instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    class ReadAllHistPaniersList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<HistPaniers> GetAllHistPaniers()
        {
            return Db_Helper.ReadAllHistPaniers();
        }
    }
}
