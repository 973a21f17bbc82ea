/*
 * Returns all ListeAchats rows as an observable collection, using its own DatabaseHelperClass
 * instance.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    class ReadAllListeAchatsList
    {
        DatabaseHelperClass Db_Helper = new DatabaseHelperClass();
        public ObservableCollection<ListeAchats> GetAllListeAchats()
        {
            return Db_Helper.ReadAllListeAchats();
        }
    }
}
