using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace MemoCourses.Views
{
    /// <summary>
    /// The articles of one list (BindingContext a ListeAchats), active ones as the list pages show
    /// them; a tick marks or unmarks the article as a favourite of that list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoriListPage : ContentPage
    {
        public FavoriListPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var liste = (ListeAchats)BindingContext;
            var rows = new ReadAllArtPanierList().GetAllArtPanier().Where(x => x.NomListe == liste.NomListe && x.IsActive);

            // "T": grouped by category, in the list's category order (OrdreCat); otherwise alphabetical.
            if (new ReadAllParametreList().GetAllParametre()[0].SortCatListFav == "T")
            {
                FavoriListView.IsGroupingEnabled = true;
                FavoriListView.ItemsSource = rows.OrderBy(x => x.OrdreCat).ThenBy(x => x.NomCat).ThenBy(x => x.Name)
                    .GroupBy(x => x.NomCat).Select(g => new Grouping<string, ArtPanier>(g.Key, g)).ToList();
            }
            else
            {
                FavoriListView.IsGroupingEnabled = false;
                FavoriListView.ItemsSource = rows.OrderBy(x => x.Name).ToList();
            }
        }

        async void chkBoxFav_CheckChanged(object sender, EventArgs e)
        {
            // The tap has already set IsFav through the two-way binding.
            await App.Database.SaveArtPanierAsync((ArtPanier)((CheckBox)sender).BindingContext);
        }
    }
}
