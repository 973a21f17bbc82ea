/*
 * Shows the stored recipients in a grid sorted by name, reloading them each time the page appears.
 * Before loading, it reads the stored settings and sets the shared category and favourite filters
 * to the word for "all" in the chosen language. The add button and row taps both open the entry
 * page: add first sets a shared flag, a tap binds the tapped recipient.
 */
using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DestinatairePage : ContentPage
    {
        DestinataireViewModel viewModel;
        ObservableCollection<Destinataire> DB_DestList = new ObservableCollection<Destinataire>();
        ReadAllDestinataireList dbDest = new ReadAllDestinataireList();
        ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        ReadAllParametreList dbparametre = new ReadAllParametreList();
        Parametre parametres;

        public DestinatairePage()
        {
            InitializeComponent();
            BindingContext = viewModel = new DestinataireViewModel();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            DB_ParametreList = dbparametre.GetAllParametre();
            // Only the first settings row is used. The field keeps its earlier value when no row
            // exists, and a null value falls to the default case.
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
            ReadAllDestinataireList dbDest = new ReadAllDestinataireList();
            DB_DestList = dbDest.GetAllDestinataire();
            // A null list falls back to the database query without sorting. Otherwise the list is
            // ordered by NomDest.
            if (DB_DestList == null)
            {
                DestListView.ItemsSource = await App.Database.GetDestAsync();
            }
            else
            {
                DestListView.ItemsSource = DB_DestList.OrderBy(i => i.NomDest).ToList();
            }
        }

        async void OnDestAddedClicked(object sender, EventArgs e)
        {
            // The flag is set only here; the row-tap handler leaves it as it was.
            App.AddDest = true;
            await Navigation.PushAsync(new DestinataireEntry());
        }
        async void DestListView_GridTapped(object sender, Syncfusion.SfDataGrid.XForms.GridTappedEventArgs e)
        {
            if (e.RowData != null)
            {
                // The `as` cast gives a null binding context when the row data is not a
                // Destinataire.
                await Navigation.PushAsync(new DestinataireEntry { BindingContext = e.RowData as Destinataire });
            }
        }
    }
}
