/*
 * Lets the user pick what happens to one basket entry, identified by the shared App.newListeAchat
 * list name and App._achatName item name, so both must be set before the popup opens. The
 * constructor reads the stored records into collections and labels the radio buttons. The OK
 * handler acts on the checked option: it marks the entry "Out" and unchecked, deletes it while
 * setting App.transferArt, or just clears App.transferArt. Each branch then closes the popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

using MemoCourses.ViewModels;
using MemoCourses.Models;

using Rg.Plugins.Popup.Pages;



namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpTransferArt : PopupPage
    {
        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ReadAllPanierList dbpanier = new ReadAllPanierList();
        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();
        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();
        ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();

        public PopUpTransferArt()
        {
            InitializeComponent();

            // Loaded once when the page is built, so the OK handler searches this snapshot rather
            // than querying the database again.
            DB_PanierList = dbpanier.GetAllPanier();
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            DB_ArtPanierList = dbartpanier.GetAllArtPanier();

            // Labels join resource text with the current list name, so they reflect
            // App.newListeAchat at construction time.
            rbtnChangePlace.Text = Resx.AppResources.PopUpTransferArt_SL01 + App.newListeAchat;
            rbtnTransferArt.Text = Resx.AppResources.PopUpTransferArt_SL02 + App.newListeAchat + Resx.AppResources.PopUpTransferArt_SL04;
            rbtnCancel.Text = Resx.AppResources.PopUpTransferArt_SL03;
        }

        private async void btnOK_Clicked(object sender, EventArgs e)
        {
            if (rbtnChangePlace.IsChecked.Value == true)
            {
                // Matches on both list name and item name; if several rows match, only the first
                // is changed.
                Panier panier = DB_PanierList.Where(x => x.NomListe == App.newListeAchat && x.Name == App._achatName).FirstOrDefault();
                panier.InOut = "Out";
                panier.IsChk = false;
                await App.Database.SavePanierAsync(panier);

                await PopupNavigation.Instance.PopAsync(true);
            }
            else if (rbtnTransferArt.IsChecked.Value == true)
            {
                // Records the transfer choice on shared app state; the cancel branch resets it to
                // false.
                App.transferArt = true;
                Panier panier = DB_PanierList.Where(x => x.NomListe == App.newListeAchat && x.Name == App._achatName).FirstOrDefault();
                await App.Database.DeletePanierAsync(panier);

                await PopupNavigation.Instance.PopAsync(true);
            }
            else
            {
                App.transferArt = false;

                await PopupNavigation.Instance.PopAsync(true);
            }
        }
    }
}
