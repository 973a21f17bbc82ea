/*
 * Lets the user review the active categories of one shopping list in their stored order and save
 * that order back to the database. OnAppearing loads the settings, resets the app-wide filters to
 * the localized word for "all", reads the categories and shows those belonging to the list held in
 * BindingContext. The displayed collection is also kept in DB_CategotriListFilteredSorted_Save, so
 * the save handler persists whatever order that collection holds. Saving renumbers each category
 * from one, copies the same number onto matching article and basket rows, then returns to the
 * previous page.
 */
using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategorieTriListPage : ContentPage
    {
        ObservableCollection<Categorie> DB_CategorieList = new ObservableCollection<Categorie>();
        ObservableCollection<Categotri> DB_CategotriList = new ObservableCollection<Categotri>();
        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();
        ObservableCollection<Categotri> DB_CategotriListFiltered = new ObservableCollection<Categotri>();
        ObservableCollection<Categotri> DB_CategotriListFilteredSorted = new ObservableCollection<Categotri>();
        ObservableCollection<Categotri> DB_CategotriListFilteredSorted_Save = new ObservableCollection<Categotri>();
        List<Categotri> ListReordered = new List<Categotri>();
        public ListeAchats currentListeAchat = new ListeAchats();
        ObservableCollection<Models.Parametre> DB_ParametreList = new ObservableCollection<Models.Parametre>();
        Parametre parametres;
        ReadAllParametreList dbparametre = new ReadAllParametreList();
        public CategorieTriListPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            //1) Il faut récupérer tous les paramètres définis dans la DB
            try
            {
                DB_ParametreList = dbparametre.GetAllParametre();
            }
            catch
            {
                // If reading the settings throws, the calling thread is blocked for two seconds
                // and the read is retried once; a second failure propagates out of OnAppearing.
                System.Threading.Tasks.Task.Delay(2000).Wait();
                DB_ParametreList = dbparametre.GetAllParametre();
            }
            // With no settings row, parametres keeps the value from an earlier appearance, or
            // stays null on the first one, and null falls to the English default below.
            if (DB_ParametreList.Count() != 0)
            {
                parametres = DB_ParametreList[0];
            }

            switch (parametres?.Language)
            {
                case "FR":
                    App.CatFilter = "Tout";
                    App.FavFilter = "Tout";
                    break;
                case "IT":
                    App.CatFilter = "Tutto";
                    App.FavFilter = "Tutto";
                    break;
                default:
                    App.CatFilter = "All";
                    App.FavFilter = "All";
                    break;
            }

            // BindingContext must be a ListeAchats set by the caller before the page appears; its
            // NomListe selects which categories are shown and renumbered.
            currentListeAchat = (ListeAchats)BindingContext;
            ReadAllCategotriList read = new ReadAllCategotriList();
            DB_CategotriList = read.GetAllCategotri();
            MajlisteCategotri();

            var navigationPage = this.Parent as Xamarin.Forms.NavigationPage;
            if (navigationPage != null)
            {
                navigationPage.BarBackgroundColor = Xamarin.Forms.Color.FromHex(App.colorChkBox);
            }
        }

        private void MajlisteCategotri()
        {
            // Only active categories of the current list are kept, then ordered by ascending
            // OrdreCat.
            DB_CategotriListFiltered.Clear();
            foreach (var Categorie in DB_CategotriList)
            {
                if (Categorie.NomListe == currentListeAchat.NomListe && Categorie.IsActive == true)
                {
                    DB_CategotriListFiltered.Add(Categorie);
                }
            }
            ObservableCollection<Categotri> sortedList = new ObservableCollection<Categotri>(DB_CategotriListFiltered.OrderBy(categorie => categorie.OrdreCat));
            // The saved field references the same collection given to the list view, not a copy,
            // so the save handler reads the order currently bound to the view.
            DB_CategotriListFilteredSorted_Save = sortedList;
            CategorieListView.ItemsSource = sortedList;

        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            this.btnSave.IsEnabled = false;
            actvIndic.IsRunning = true;
            // The back button is hidden while the awaited writes run so the page is not left
            // mid-save; it is restored just before popping.
            NavigationPage.SetHasBackButton(this, false);

            // A snapshot of the displayed order is iterated; ordrecat starts at 1 and rises by one
            // per category, so categories shown with OrdreCat 2, 5, 9 are saved as 1, 2, 3.
            DB_CategotriListFilteredSorted = new ObservableCollection<Categotri>(DB_CategotriListFilteredSorted_Save);
            int nbreCat = DB_CategotriListFilteredSorted.Count;
            int ordrecat = 1;

            //Récupération de l'Article depuis la DB SQLite
            ReadAllArtPanierList dbArt = new ReadAllArtPanierList();
            DB_ArtPanierList = dbArt.GetAllArtPanier();

            //Récupération du panier depuis la DB SQLite
            ReadAllPanierList dbPanier = new ReadAllPanierList();
            DB_PanierList = dbPanier.GetAllPanier();

            foreach (Categotri item in DB_CategotriListFilteredSorted)
            {
                // Matching is by list name and category name against the unfiltered list, so every
                // stored row with that name, active or not, receives the new position.
                var cate = DB_CategotriList.Where(
                    x => x.NomListe == currentListeAchat.NomListe && x.NomCat == item.NomCat);
                if (cate != null)
                {
                    foreach (var item2 in cate)
                    {
                        item2.OrdreCat = ordrecat;
                        await App.Database.SaveCategotriAsync(item2);
                    }

                }

                // Articles and basket entries of the same list and category get the same number,
                // keeping their category order in step with the categories.
                var artPanier = DB_ArtPanierList.Where(
                x => x.NomListe == currentListeAchat.NomListe && x.NomCat == item.NomCat);
                if (artPanier != null)
                {
                    foreach (var item2 in artPanier)
                    {
                        item2.OrdreCat = ordrecat;
                        await App.Database.SaveArtPanierAsync(item2);
                    }

                }

                var panier = DB_PanierList.Where(
                x => x.NomListe == currentListeAchat.NomListe && x.NomCat == item.NomCat);
                if (panier != null)
                {
                    foreach (var item2 in panier)
                    {
                        item2.OrdreCat = ordrecat;
                        await App.Database.SavePanierAsync(item2);
                    }

                }

                ordrecat = ordrecat + 1;
            }

            this.btnSave.IsEnabled = true;
            actvIndic.IsRunning = false;
            NavigationPage.SetHasBackButton(this, true);

            // The page is popped only after every matching row has been saved.
            await Navigation.PopAsync();
        }

    }
}
