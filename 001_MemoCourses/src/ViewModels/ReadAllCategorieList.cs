/*
 * Returns all Categorie rows as an observable collection, using its own DatabaseHelperClass
 * instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    class ReadAllCategorieList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<Categorie> GetAllCategorie()
        {
            return Db_Helper.ReadAllCategorie();
        }
    }
}
