/*
 * Fills a private ListeAchats collection once, when the view model is built, from
 * ReadAllListeAchatsList.GetAllListeAchats.
 */
using MemoCourses.Models;
using System.Collections.ObjectModel;


namespace MemoCourses.ViewModels
{
    public class ListeAchatsViewModel : BaseViewModel
    {
        private ObservableCollection<ListeAchats> DB_ListeAchatList = new ObservableCollection<ListeAchats>();

        public ListeAchatsViewModel()
        {
            Title = "Listes d'achats";
            ReadAllListeAchatsList readAllListeAchatsList = new ReadAllListeAchatsList();
            // Replaces the empty collection from the field initializer with whatever the call
            // returns.
            DB_ListeAchatList = readAllListeAchatsList.GetAllListeAchats();
        }
    }
}
