/*
 * Moves every "Out" entry of the shopping list currently open back to "In", resets the matching
 * article quantities, then clears the on-screen totals and grouped list. Two popup helpers turn a
 * popup's closing into an awaitable bool read from App.transferArt. Leaving the page with the back
 * button clears App.createdFromListeAchats.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    public partial class Panier_achatsPage : ContentPage
    {
        #region menu
        async void menuPlaceAllinCart_Clicked(object sender, EventArgs e)
        {
            if (parametres.HelpScreensEnabled)
            {
                ImgCartFull.IsVisible = true;
                AdvertCartFull.IsVisible = true;
            }
            //mise a jour externe ou interne de la db_pafierlist
            new ReadAllPanierList();
            // Reloads the entries from dbpanier so the loop below works on freshly read data
            // rather than the earlier in-memory list.
            DB_PanierList = dbpanier.GetAllPanier();

            // Only entries of the open list still marked "Out" are selected, so a second run finds
            // nothing and saves nothing.
            var listoutachats = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat && x.InOut == "Out");
            if (listoutachats.Any())
            {
                foreach (var outachat in listoutachats)
                {
                    outachat.InOut = "In";
                    outachat.IsChk = true;
                    await App.Database.SavePanierAsync(outachat);
                    // The article is matched by list name and Name; with duplicates only the first
                    // is reset, and with none the reset is skipped.
                    var artachat = DB_ArtPanierList.Where(x => x.NomListe == App.currentListeAchat && x.Name == outachat.Name).FirstOrDefault();
                    if (artachat != null)
                    {
                        artachat.QteArt = 0f;
                        artachat.QteVisible = false;
                        artachat.IsChk = false;
                        await App.Database.SaveArtPanierAsync(artachat);
                    }
                }
            }
            // Totals and their labels are hidden, and the emptied GroupedAchats is reassigned so
            // the list view shows no items.
            total_Achats = 0;
            totaltxt.IsVisible = false;
            totalAchats.IsVisible = false;
            devisetxt.IsVisible = false;
            GroupedAchats.Clear();
            PanierListView.ItemsSource = GroupedAchats;
        }

        #endregion menu

        #region popuptransfer
        /// <summary>
        /// The task completes when the popup disappears, returning whatever App.transferArt holds
        /// at that moment.
        /// </summary>
        public Task<bool> ShowTransferPopupAsync()
        {
            // start the task
            var tcs = new TaskCompletionSource<bool>();
            var page = new PopUpTransferArt();

            // wire-up the disappearing event where we cancel
            page.Disappearing += (sender, e) => tcs.SetResult(App.transferArt);

            //show the popup page
            PopupNavigation.Instance.PushAsync(page);

            // wait for the result
            return tcs.Task;
        }
        /// <summary>
        /// Same pattern as ShowTransferPopupAsync, using the favourites transfer popup.
        /// </summary>
        public Task<bool> ShowTransferFavPopupAsync()
        {
            // start the task
            var tcs = new TaskCompletionSource<bool>();
            var page = new PopUpTransferArtFav();

            // wire-up the disappearing event where we cancel
            page.Disappearing += (sender, e) => tcs.SetResult(App.transferArt);

            //show the popup page
            PopupNavigation.Instance.PushAsync(page);

            // wait for the result
            return tcs.Task;
        }
        protected override bool OnBackButtonPressed()
        {
            App.createdFromListeAchats = null;
            return base.OnBackButtonPressed();
        }
        #endregion popuptransfer
    }
}
