using MemoCourses.Models;
using MemoCourses.ViewModels;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    /// <summary>
    /// Edits one item of a list: quantity, unit, price, note and favourite. The caller sets an
    /// Achat as the BindingContext; its Panier and ArtPanier rows are found by NomListe and Name.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PanierEntry : ContentPage
    {
        Achat achat;

        public PanierEntry()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            achat = (Achat)BindingContext;
            entryQte.Text = achat.QteArt.ToString(CultureInfo.CurrentCulture);
            entryPrix.Text = achat.Prix.ToString("0.00", CultureInfo.CurrentCulture);

            // The unit picker lists the Unit table in name order, as ArticleEntry does.
            pickerUnit.ItemsSource = new ReadAllUnitList().GetAllUnit().Select(x => x.UniteMesure).OrderBy(x => x).ToList();
            pickerUnit.SelectedItem = achat.UniteMesure;
        }

        /// <summary>
        /// A number is read with either a comma or a point as decimal separator; anything else
        /// counts as 0.
        /// </summary>
        static float ReadNumber(string text)
        {
            float.TryParse((text ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
            return value;
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            float oldprix = achat.Prix;
            achat.QteArt = ReadNumber(entryQte.Text);
            achat.Prix = ReadNumber(entryPrix.Text);
            achat.TotalArt = achat.Prix * achat.QteArt;
            // The total is shown only for priced items, as when an item is ticked into the list.
            achat.TotalVisible = achat.Prix != 0;
            if (pickerUnit.SelectedItem != null)
                achat.UniteMesure = (string)pickerUnit.SelectedItem;

            Panier panier = new ReadAllPanierList().GetAllPanier().FirstOrDefault(x => x.NomListe == achat.NomListe && x.Name == achat.Name);
            if (panier != null)
            {
                panier.QteArt = achat.QteArt;
                panier.UniteMesure = achat.UniteMesure;
                panier.Prix = achat.Prix;
                panier.TotalArt = achat.TotalArt;
                panier.TotalVisible = achat.TotalVisible;
                panier.Note = achat.Note;
                await App.Database.SavePanierAsync(panier);
            }

            ArtPanier artpanier = new ReadAllArtPanierList().GetAllArtPanier().FirstOrDefault(x => x.NomListe == achat.NomListe && x.Name == achat.Name);
            if (artpanier != null)
            {
                artpanier.QteArt = achat.QteArt;
                artpanier.UniteMesure = achat.UniteMesure;
                artpanier.Prix = achat.Prix;
                artpanier.TotalArt = achat.TotalArt;
                artpanier.TotalVisible = achat.TotalVisible;
                artpanier.Note = achat.Note;
                artpanier.IsFav = achat.IsFav;
                await App.Database.SaveArtPanierAsync(artpanier);
            }

            // Each new price of an item in a list is kept in the price history.
            if (achat.Prix != oldprix)
            {
                await App.Database.SaveHistPrixAsync(new HistPrix { NomListe = achat.NomListe, Name = achat.Name, DateModif = DateTime.Now, Prix = achat.Prix });
            }

            // The edited item is handed back to the search flow so it can show it again.
            if (App.AchatSearched)
            {
                App.AchatMem = achat;
            }
            await Navigation.PopAsync();
        }
    }
}
