/*
 * Hosts the shopping-list tabs. The constructor binds a new shopping-list model, loads the first
 * stored parameter record, colours the tab bar and adds the two child pages. On appearing, the
 * page stores the bound list's name as the app-wide current list. The fidelity-card handler later
 * uses that name to find the list again and open its card.
 */
using MemoCourses.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MemoCourses.Resx;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PanierPage : TabbedPage
    {
        private Models.ListeAchats viewModel;
        private ObservableCollection<Models.ListeAchats> DB_ListeAchatsList = new ObservableCollection<Models.ListeAchats>();
        private ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();

        private ObservableCollection<Models.Parametre> DB_ParametreList = new ObservableCollection<Models.Parametre>();
        private ReadAllParametreList dbparametre = new ReadAllParametreList();
        private Models.Parametre parametres = new Models.Parametre();

        public PanierPage()
        {
            InitializeComponent();
            BindingContext = this.viewModel = new Models.ListeAchats();

            DB_ParametreList = dbparametre.GetAllParametre();
            // Only the first stored parameter record is used.
            parametres = DB_ParametreList[0];

            TabbedPage tabbedPage = this;
            if (tabbedPage != null)
            {
                tabbedPage.BarBackgroundColor = Color.FromHex(App.colorChkBox);
            }

            Children.Add(new Panier_achatsPage());
            Children.Add(new Panier_panierPage());
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both app-wide fields get the same name, and Fidelity_card_Clicked looks lists up by
            // App.currentListeAchat.
            App.createdFromListeAchats = App.currentListeAchat = ((Models.ListeAchats)(this.BindingContext)).NomListe;
            base.OnDisappearing();
        }


        private async void Fidelity_card_Clicked(object sender, EventArgs e)
        {
            // Reads all lists again on each click, then takes the first one whose name equals the
            // current list.
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            Models.ListeAchats currentListenewtoinprogres = DB_ListeAchatsList.Where(x => x.NomListe == App.currentListeAchat).FirstOrDefault();
            App._barcode = currentListenewtoinprogres.BarCNum; 
            // A list with no barcode number shows a warning instead of opening the card page.
            if (App._barcode == null)
            {
                await DisplayAlert(AppResources.Attention, AppResources.Panier_achatsPage_SL10, "OK");
            }
            else
            {
                await Navigation.PushAsync(new FidelityCardViewPage { BindingContext = currentListenewtoinprogres});
            }
        }

    }
}
