/*
 * Shows a popup with three radio choices about one item, taken from the static App fields: add it
 * to the list named by App.newListeAchat, flag it for transfer, or cancel. The constructor loads
 * rows from three readers and builds the button labels. On OK, the first choice looks up the
 * item's catalogue row and builds a new Panier from it. It saves that Panier and marks the
 * catalogue row. The other two choices only set App.transferArtFav before closing.
 */
using MemoCourses.Models;
using MemoCourses.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
// USED FOR POP UPs
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

using Syncfusion.XForms.Buttons;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpTransferArtFav : PopupPage
    {
        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        readonly ReadAllPanierList dbpanier = new ReadAllPanierList();

        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        readonly ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();

        /// <summary>
        /// Taken once at construction, so the OK handler searches this snapshot and misses rows
        /// saved after the popup opened.
        /// </summary>
        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();
        readonly ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();

        public PopUpTransferArtFav()
        {
            InitializeComponent();

            DB_PanierList = dbpanier.GetAllPanier();
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            DB_ArtPanierList = dbartpanier.GetAllArtPanier();

            // The labels read App.newListeAchat and App.currentListeAchat, so both must be set
            // before the popup is constructed.
            rbtnCreateArt.Text = Resx.AppResources.PopUpTransferArtFav_SL01 + App.newListeAchat + " (" + Resx.AppResources.PopUpTransferArtFav_SL05 + App.newListeAchat + ").";
            rbtnTransferArt.Text = Resx.AppResources.PopUpTransferArtFav_SL02 + App.newListeAchat + " (" + Resx.AppResources.PopUpTransferArtFav_SL03 + App.currentListeAchat + ")" + Resx.AppResources.PopUpTransferArtFav_SL06;
            rbtnCancel.Text = Resx.AppResources.PopUpTransferArtFav_SL04;

        }

        private async void btnOK_Clicked(object sender, EventArgs e)
        {
            // Choices are tested in order, and when neither of the first two is checked the final
            // branch runs.
            if (rbtnCreateArt.IsChecked.Value)
            {
                // Both the list name and the item name must match; FirstOrDefault returns the
                // first match, or null when none exists.
                ArtPanier _ArtPanier = DB_ArtPanierList.Where(x => x.NomListe == App.newListeAchat & x.Name == App._achatName).FirstOrDefault();
                if (_ArtPanier != null)
                {

                    Panier newPanier = new Panier();
                    newPanier.NomListe = App.newListeAchat;
                    newPanier.Name = App._achatName;
                    newPanier.NomCat = _ArtPanier.NomCat;
                    newPanier.OrdreCat = _ArtPanier.OrdreCat;
                    newPanier.UniteMesure = _ArtPanier.UniteMesure;
                    newPanier.Prix = _ArtPanier.Prix;
                    newPanier.Note = _ArtPanier.Note;
                    newPanier.QteArt = App.qteArt;  // QTY
                    // For example, Prix 2.5 and QteArt 3 give 7.5, which makes the total visible;
                    // a zero price or quantity hides it.
                    newPanier.TotalArt = newPanier.Prix * newPanier.QteArt;

                    if (newPanier.TotalArt > 0)
                    {
                        newPanier.TotalVisible = true;
                    }
                    else
                    {
                        newPanier.TotalVisible = false;
                    }

                    // The new row starts unticked, with no separator and the app's current
                    // checkbox colour.
                    newPanier.InOut = "Out";
                    newPanier.IsChk = false;
                    newPanier.Separator = null;
                    newPanier.CreationDate = DateTime.Now.ToString();
                    newPanier.NameFontSize = 18;
                    newPanier.ColorChkBox = App.colorChkBox;
                    newPanier.IsMoved = false;

                    await App.Database.SavePanierAsync(newPanier);
                    // The other list's catalogue row shows the item ticked with its quantity, as a
                    // move leaves it.
                    _ArtPanier.IsChk = true;
                    _ArtPanier.QteArt = App.qteArt;
                    _ArtPanier.QteVisible = true;
                    await App.Database.SaveArtPanierAsync(_ArtPanier);
                    // The popup closes only after both saves have completed.
                    await PopupNavigation.Instance.PopAsync(true);
                }
                else
                {
                    // With no matching catalogue row, nothing is saved and App.transferArtFav
                    // keeps its previous value.
                    await DisplayAlert(Resx.AppResources.Attention, "Problème lors de la création (l'article n'existe pas dans la table ARTPANIER", "OK");
                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
            else if (rbtnTransferArt.IsChecked.Value)
            {
                // This branch saves nothing; it only sets the static flag.
                App.transferArtFav = true;
                await PopupNavigation.Instance.PopAsync(true);
            }
            else
            { 
                // Cancel resets the flag, so a value left by an earlier popup does not carry over.
                App.transferArtFav = false; 
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

    }
}
