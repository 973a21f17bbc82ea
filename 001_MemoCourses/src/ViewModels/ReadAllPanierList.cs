/*
 * Returns all Panier rows as an observable collection, using its own DatabaseHelperClass instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    class ReadAllPanierList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<Panier> GetAllPanier()
        {
            return Db_Helper.ReadAllPanier();
        }
    }
}
