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
    /// The categories of one list (BindingContext a ListeAchats) in the list's order; a tick
    /// activates or deactivates the category and the list's articles of that category.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategorieChoixListPage : ContentPage
    {
        public CategorieChoixListPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var liste = (ListeAchats)BindingContext;
            CategorieListView.ItemsSource = new ReadAllCategotriList().GetAllCategotri()
                .Where(x => x.NomListe == liste.NomListe).OrderBy(x => x.OrdreCat).ToList();
        }

        async void chkBoxCat_CheckChanged(object sender, EventArgs e)
        {
            // The tap has already set IsActive through the two-way binding.
            var categotri = (Categotri)((CheckBox)sender).BindingContext;
            await App.Database.SaveCategotriAsync(categotri);
            foreach (var artpanier in new ReadAllArtPanierList().GetAllArtPanier()
                         .Where(x => x.NomListe == categotri.NomListe && x.NomCat == categotri.NomCat))
            {
                artpanier.IsActive = categotri.IsActive;
                await App.Database.SaveArtPanierAsync(artpanier);
            }
        }
    }
}
