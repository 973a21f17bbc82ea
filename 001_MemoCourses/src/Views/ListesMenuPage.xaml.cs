/*
 * Each time the page appears, the shopping lists are read from the database and shown sorted by
 * OrdreListe, and the navigation bar takes the app's checkbox colour. The abstract base holds the
 * whole list and tap logic, while each subclass supplies only its title resource and the page to
 * push for a tapped list. The pushed page gets that ListeAchats as its BindingContext.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MemoCourses.Models;
using MemoCourses.ViewModels;

namespace MemoCourses.Views
{
    /// <summary>
    /// Menu pages FavoriPage, CategorieTriPage, CategorieChoixPage and FidelityCardPage: the
    /// shopping lists in the user's order; a tap opens the page of that list that ListePage gives.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class ListesMenuPage : ContentPage
    {
        protected ListesMenuPage(string title)
        {
            InitializeComponent();
            Title = title;
        }

        protected abstract Page ListePage(ListeAchats liste);

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The lists are re-read and re-sorted on every appearance, so lists added or reordered
            // on another page show up when the user comes back.
            ListeAchatsListView.ItemsSource = new ReadAllListeAchatsList().GetAllListeAchats().OrderBy(i => i.OrdreListe).ToList();
            // The colour is set only when this page's direct parent is a NavigationPage; under any
            // other parent the bar is left unchanged.
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = Color.FromHex(App.colorChkBox);
            }
        }

        async void ListeAchatsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection fires again with null, which is ignored.
            if (e.SelectedItem is ListeAchats liste)
            {
                // Clearing the selection before pushing lets the same list be tapped again after
                // returning, since ItemSelected fires only when the selection changes.
                ListeAchatsListView.SelectedItem = null;
                await Navigation.PushAsync(ListePage(liste));
            }
        }
    }

    public class FavoriPage : ListesMenuPage
    {
        public FavoriPage() : base(Resx.AppResources.MenuPage_SL30) { }
        protected override Page ListePage(ListeAchats liste) => new FavoriListPage { BindingContext = liste };
    }

    public class CategorieTriPage : ListesMenuPage
    {
        public CategorieTriPage() : base(Resx.AppResources.MenuPage_SL33) { }
        protected override Page ListePage(ListeAchats liste) => new CategorieTriListPage { BindingContext = liste };
    }

    public class CategorieChoixPage : ListesMenuPage
    {
        public CategorieChoixPage() : base(Resx.AppResources.MenuPage_SL34) { }
        protected override Page ListePage(ListeAchats liste) => new CategorieChoixListPage { BindingContext = liste };
    }

    public class FidelityCardPage : ListesMenuPage
    {
        public FidelityCardPage() : base(Resx.AppResources.MenuPage_SL38) { }
        protected override Page ListePage(ListeAchats liste) => new FidelityCardScanPage { BindingContext = liste };
    }
}
