/*
 * Shows the category list page and opens the category entry page for adding or editing. Each time
 * the page appears, it reads the stored settings, sets the "all" filter labels for the chosen
 * language, fills the list sorted by name and colours the navigation bar. The add button sets a
 * flag and opens the entry page. Tapping a row opens the same page with that category as its
 * binding context.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using MemoCourses.Models;
using MemoCourses.ViewModels;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriePage : ContentPage
    {
        CategorieViewModel viewModel;
        ObservableCollection<Categorie> DB_CategorieList = new ObservableCollection<Categorie>();
        readonly ReadAllUnitList dbUnits = new ReadAllUnitList();
		ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        readonly ReadAllParametreList dbparametre = new ReadAllParametreList();
		Parametre parametres;
        string imagename;

        public CategoriePage()
        {
            InitializeComponent();
            BindingContext = viewModel = new CategorieViewModel();
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            DB_ParametreList = dbparametre.GetAllParametre();
			if (DB_ParametreList.Count() != 0)
			{
				// Only the first settings row is used. If there are no rows, the field keeps its
				// earlier value, and on the first appearance the null language falls through to
				// the English default.
				this.parametres = DB_ParametreList[0];
			}
            // Language setting
			switch (this.parametres?.Language)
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

            var CategDb = new ReadAllCategorieList();
            DB_CategorieList = CategDb.GetAllCategorie();
            // When the reader returns null, the list comes from the async database query unsorted.
            // Otherwise it is ordered by NomCat.
            if (DB_CategorieList == null)
            {
                CategorieListView.ItemsSource = await App.Database.GetCategorieAsync();
            }
            else
            {
                CategorieListView.ItemsSource = DB_CategorieList.OrderBy(i => i.NomCat).ToList();
            }
            // The bar is coloured only when this page sits directly inside a NavigationPage.
            if (this.Parent is NavigationPage barside)
            {
                barside.BarBackgroundColor = Color.FromHex(App.colorChkBox);
            }
        }
        // Add new categoty button
        async void OnCategorieAdded_Clicked(object sender, EventArgs e)
        {
            // Unlike the tap path, no binding context is given here.
            App.AddCategorie = true;
            await Navigation.PushAsync(new CategorieEntry());
        }

        //Open the entry page when short tap on listview item
        async void CategorieListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // If the selected item is not a Categorie, the binding context becomes null.
                var page = new CategorieEntry
                {
                    //Pass the selected link to the BindingContext property of the Entry page
                    BindingContext = e.SelectedItem as Categorie, 
                };
                await Navigation.PushAsync(page);
            }
        }
    }
}
