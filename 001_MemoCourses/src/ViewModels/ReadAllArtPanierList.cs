/*
 * Returns all ArtPanier rows as an observable collection, using its own DatabaseHelperClass
 * instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    class ReadAllArtPanierList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<ArtPanier> GetAllArtPanier()
        {
            return Db_Helper.ReadAllArtPanier();
        }
    }
}
