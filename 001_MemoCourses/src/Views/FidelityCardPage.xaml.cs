using System.Collections.ObjectModel;
using System.Linq;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    /// <summary>
    /// Loyalty cards menu page: the shopping lists in their order; a tap opens the list's card
    /// (FidelityCardScanPage).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FidelityCardPage : ContentPage
    {
        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();

        public FidelityCardPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            ListeAchatsListView.ItemsSource = DB_ListeAchatsList.OrderBy(listeachats => listeachats.OrdreListe).ToList();
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = Color.FromHex(App.colorChkBox);
            }
        }

        async void ListeAchatsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection fires again with null, which is ignored; it lets the same
            // list be tapped again on return.
            if (e.SelectedItem != null)
            {
                ListeAchatsListView.SelectedItem = null;
                await Navigation.PushAsync(new FidelityCardScanPage { BindingContext = e.SelectedItem as ListeAchats });
            }
        }
    }
}
