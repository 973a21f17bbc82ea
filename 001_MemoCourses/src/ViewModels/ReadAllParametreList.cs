/*
 * Returns all Parametre rows as an observable collection, using its own DatabaseHelperClass
 * instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    class ReadAllParametreList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<Parametre> GetAllParametre()
        {
            return Db_Helper.ReadAllParametre();
        }
    }
}
