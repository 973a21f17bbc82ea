using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MemoCourses.Models;
using MemoCourses.ViewModels;

namespace MemoCourses.Views
{
    /// <summary>
    /// Menu page: the shopping lists in the user's order; a tap opens CategorieTriListPage for that list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategorieTriPage : ContentPage
    {
        public CategorieTriPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ListeAchatsListView.ItemsSource = new ReadAllListeAchatsList().GetAllListeAchats().OrderBy(i => i.OrdreListe).ToList();
        }

        async void ListeAchatsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection fires again with null, which is ignored.
            if (e.SelectedItem is ListeAchats liste)
            {
                ListeAchatsListView.SelectedItem = null;
                await Navigation.PushAsync(new CategorieTriListPage { BindingContext = liste });
            }
        }
    }
}
