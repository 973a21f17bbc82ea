/*
 * Returns all Destinataire rows as an observable collection, using its own DatabaseHelperClass
 * instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    class ReadAllDestinataireList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<Destinataire> GetAllDestinataire()
        {
            return Db_Helper.ReadAllDestinataire();
        }
    }
}
