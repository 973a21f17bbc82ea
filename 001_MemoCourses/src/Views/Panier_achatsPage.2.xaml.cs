/*
 * Event handlers for a shopping-list page. They mark the current list's items as favourites, lock
 * or unlock the screen, and share the pending items as text grouped by category. They also delete
 * an item or move it to another list, and after either one they recompute the displayed total and
 * the empty-list help visuals. The page fields DB_PanierList, DB_ArtPanierList, Achats, body and
 * parametres are shared between handlers, and App's static fields pass the current list name and
 * the transfer choices to and from popups. Message_construction must run before body is read, and
 * it needs at least one "Out" row in the current list.
 */
using MemoCourses.Models;
using MemoCourses.Resx;
using MemoCourses.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    public partial class Panier_achatsPage : ContentPage
    {
        /// <summary>
        /// Marks as favourite every ArtPanier row of the current list whose name matches a Panier
        /// row of that list, whether that row is "In" or "Out".
        /// </summary>
        private async void menuAddFavoris_Clicked(object sender, EventArgs e)
        {

            // Both lists are fetched again so the loop sees rows saved since the page last loaded
            // them.
            DB_PanierList = dbpanier.GetAllPanier();

            DB_ArtPanierList = dbartpanier.GetAllArtPanier();

            foreach (var itempanier in DB_PanierList.Where(x => x.NomListe == App.currentListeAchat)) // balayer les éléments du panier pour la bonne liste
            {
                // The IsFav == false filter skips rows that are already favourites, so only rows
                // that really change are saved.
                ArtPanier achat_artpan_exist = DB_ArtPanierList.Where(x => x.NomListe == App.currentListeAchat && x.Name == itempanier.Name && x.IsFav == false).FirstOrDefault();
                if (achat_artpan_exist != null)
                {
                    achat_artpan_exist.IsFav = true;
                    await App.Database.SaveArtPanierAsync(achat_artpan_exist);
                }
            }

        }

        /// <summary>
        /// Rebuilds the body field as plain text with one header per category, followed by that
        /// category's "Out" rows of the current list; the caller must make sure such a row exists.
        /// </summary>
        private void Message_construction()
        {


            // Its own list: the page's Achats is the one shown and must stay so.
            var Achats = new ObservableCollection<Achat>();

            string SortingActivation = "C";

            if (SortingActivation == "A")
            {

                DB_PanierList = dbpanier.GetAllPanier();

                //pour constuire une liste triée
                var queryAchat2 = from cpr in DB_PanierList

                                  where cpr.NomListe == App.currentListeAchat & cpr.InOut == "Out"
                                  orderby cpr.NomCat
                                  select new
                                  {
                                      Name = cpr.Name,
                                      QteArt = cpr.QteArt,
                                      Note = cpr.Note,
                                      NomCat = cpr.NomCat,
                                      OrdreCat = cpr.OrdreCat,
                                      UniteMesure = cpr.UniteMesure
                                  };
                foreach (var cpr in queryAchat2)
                {

                    Achats.Add(new Models.Achat
                    {
                        Name = cpr.Name,
                        QteArt = cpr.QteArt,
                        Note = cpr.Note,
                        NomCat = cpr.NomCat,
                        OrdreCat = cpr.OrdreCat,
                        UniteMesure = cpr.UniteMesure

                    });

                }
            }
            else
            {
                DB_PanierList = dbpanier.GetAllPanier();

                // Rows are ordered by OrdreCat, so rows of one category come out next to each
                // other and each category gets a single header. Enumerable's OrderBy keeps the
                // fetched order for equal keys.
                var queryAchat = from cpr in DB_PanierList

                                 where cpr.NomListe == App.currentListeAchat & cpr.InOut == "Out"
                                 orderby cpr.OrdreCat
                                 select new
                                 {
                                     Name = cpr.Name,
                                     QteArt = cpr.QteArt,
                                     Note = cpr.Note,
                                     NomCat = cpr.NomCat,
                                     OrdreCat = cpr.OrdreCat,
                                     UniteMesure = cpr.UniteMesure
                                 };

                foreach (var cpr in queryAchat)
                {
                    Achats.Add(new Models.Achat
                    {
                        Name = cpr.Name,
                        QteArt = cpr.QteArt,
                        Note = cpr.Note,
                        NomCat = cpr.NomCat,
                        OrdreCat = cpr.OrdreCat,
                        UniteMesure = cpr.UniteMesure
                    });
                }
            }
            string NomCat = "";
            // Throws if Achats is empty; IconShare_Clicked calls this only after checking that the
            // same filter matches at least one row.
            NomCat = Achats[0].NomCat;
            // Assigning rather than appending drops any text left in body from an earlier share.
            body = NomCat.ToUpper() + ":" + Environment.NewLine;
            foreach (Achat unitachat in Achats)
            {
                // A new header is written each time the category differs from the previous row's.
                // For the categories Fruits, Fruits, Dairy the output is "FRUITS:", two item
                // lines, a blank line, "DAIRY:" and one item line.
                if (unitachat.NomCat == NomCat)
                {
                    // An empty or null note gives a line without parentheses, for example "- Milk
                    // 2 L". Concatenating a null note adds nothing.
                    if (unitachat.Note == null | unitachat.Note == "")
                    {
                        body = body + "- " + unitachat.Name + "  " + unitachat.Note + "   " + unitachat.QteArt.ToString() + " " + unitachat.UniteMesure + Environment.NewLine;
                    }
                    else
                    {
                        // With a note the line looks like "- Milk  (bio)   2 L" for Name "Milk",
                        // Note "bio", QteArt 2 and UniteMesure "L".
                        body = body + "- " + unitachat.Name + "  (" + unitachat.Note + ")   " + unitachat.QteArt.ToString() + " " + unitachat.UniteMesure + Environment.NewLine;
                    }

                }
                else
                {
                    // The blank line before the new header keeps categories visually apart in the
                    // shared text.
                    body = body + Environment.NewLine;
                    NomCat = unitachat.NomCat;
                    body = body + NomCat.ToUpper() + ":" + Environment.NewLine;
                    if (unitachat.Note == null | unitachat.Note == "")
                    {
                        body = body + "- " + unitachat.Name + "  " + unitachat.Note + "   " + unitachat.QteArt.ToString() + " " + unitachat.UniteMesure + Environment.NewLine;
                    }
                    else
                    {
                        body = body + "- " + unitachat.Name + "  (" + unitachat.Note + ")   " + unitachat.QteArt.ToString() + " " + unitachat.UniteMesure + Environment.NewLine;
                    }

                }

            }

            // A trailing blank line ends the last category before IconShare_Clicked appends
            // nothing further.
            body = body + Environment.NewLine;
        }
        /// <summary>
        /// Shows the lock button before the setting is saved, so the screen changes even while the
        /// save is still pending.
        /// </summary>
        private async void menuLockScreen_Clicked(object sender, EventArgs e)
        {
            parametres.PanierLocked = true;
            CircleBtnLock.IsVisible = true;
            await App.Database.SaveParametreAsync(parametres);
        }

        /// <summary>
        /// Unlocking hides both lock buttons and the fondAI overlay, then saves PanierLocked as
        /// false in the stored parameters.
        /// </summary>
        private async void menuUnLockScreen_Clicked(object sender, EventArgs e)
        {
            parametres.PanierLocked = false;
            CircleBtnLock.IsVisible = false;
            CircleBtnUnLock.IsVisible = false;
            fondAI.IsVisible = false;
            await App.Database.SaveParametreAsync(parametres);
        }
        /// <summary>
        /// Opens the platform e-mail composer with the given subject, body and recipients through
        /// Xamarin.Essentials. Any failure pops the current page instead of surfacing an error.
        /// </summary>
        public async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients,
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException e)
            {
                // FeatureNotSupportedException is raised when the device has no e-mail support; it
                // must be caught before the general Exception handler below.
                await Navigation.PopAsync();
            }
            catch (Exception e)
            {
                await Navigation.PopAsync();
            }

        }

        /// <summary>
        /// Removes the swiped item from the current list. It clears its ArtPanier selection,
        /// deletes its Panier row, then refreshes the displayed list, the total and the empty-state
        /// visuals.
        /// </summary>
        private async void OnDeleteSwipeItem_Invoked(object sender, EventArgs e)
        {
            var item = sender as SwipeItem;
            // The swipe item carries the Achat of its row as CommandParameter; the cast throws if
            // another type is bound there.
            Achat achat = (Achat)item.CommandParameter;

            // gestion de l'update de la BDD

            ReadAllArtPanierList dbartpan = new ReadAllArtPanierList();
            DB_ArtPanierList = dbartpan.GetAllArtPanier();

            // The lookup uses the Achat's own NomListe and Name, which together identify the
            // article row.
            ArtPanier achat_artpan_exist = DB_ArtPanierList.Where(x => x.Name == achat.Name && x.NomListe == achat.NomListe).FirstOrDefault();

            if (achat_artpan_exist != null)
            {
                // Unchecking and zeroing the quantity returns the article to its unselected state
                // in the article catalogue.
                achat_artpan_exist.IsChk = false;
                achat_artpan_exist.QteArt = 0;
                achat_artpan_exist.QteVisible = false;
                achat_artpan_exist.QteArt = 0;
            }
            await App.Database.SaveArtPanierAsync(achat_artpan_exist);


            ReadAllPanierList dbpanier = new ReadAllPanierList();
            DB_PanierList = dbpanier.GetAllPanier();


            // The Panier row is looked up by the same list and name pair; the remaining steps run
            // only when such a row exists.
            Panier achat_pan_exist = DB_PanierList.Where(x => x.NomListe == achat.NomListe && x.Name == achat.Name).FirstOrDefault();

            if (achat_pan_exist != null)
            {
                // supprimer l'article trouvé pour ce nom d'article et ce nom de liste
                await App.Database.DeletePanierAsync(achat_pan_exist);


                // gestion de l'update de la  liste affichée
                Achats.Remove(achat);


                // Re-assigning ItemsSource makes the list view pick up the grouped collection
                // after the removal.
                PanierListView.ItemsSource = GroupedAchats;


                // Fetched again after the delete so the total and the empty checks no longer count
                // the removed row.
                DB_PanierList = dbpanier.GetAllPanier();

                // Only "Out" rows of the current list, meaning items still pending in the basket,
                // contribute to the total.
                var Achats_for_total_2 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat && x.InOut == "Out");

                if (Achats_for_total_2.Any())
                {
                    total_Achats = 0;
                    foreach (var itempanier in Achats_for_total_2)
                    {
                        // The total sums quantity times price. Rows of 2 × 1.50 and 1 × 3.00 give
                        // 6.00.
                        total_Achats = total_Achats + (itempanier.QteArt * itempanier.Prix);
                    }


                    // A zero total, for example when no price was entered, hides the total label,
                    // its value and the currency text rather than showing 0.
                    if (total_Achats == 0)
                    {
                        totaltxt.IsVisible = false;
                        totalAchats.IsVisible = false;
                        devisetxt.IsVisible = false;
                    }
                    else
                    {
                        // "{0:N}" formats with the current culture's group separator and two
                        // decimals, so 1234.5 shows as "1,234.50" in en-US.
                        totalAchats.Text = string.Format("{0:N}", total_Achats);
                        totaltxt.IsVisible = true;
                        totalAchats.IsVisible = true;
                        devisetxt.IsVisible = true;
                    }
                }
                else
                {
                    totaltxt.IsVisible = false;
                    totalAchats.IsVisible = false;
                    devisetxt.IsVisible = false;
                }

                // gestion affichage de la fiche " mon panier est vide "

                var query = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "Out");
                // ListEmpty1 collects the pending "Out" rows and ListEmpty2 the "In" rows; only
                // their counts are used below.
                List<Panier> ListEmpty1 = new List<Panier>();
                foreach (var cpr in query)  // des items dans mon panier
                {
                    ListEmpty1.Add(cpr);
                }

                var query3 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "In"); // des items dans mon caddie

                List<Panier> ListEmpty2 = new List<Panier>();
                foreach (var cpr in query3)
                {
                    ListEmpty2.Add(cpr);
                }
                // The help visuals change only when help screens are enabled. When pending rows
                // remain, nothing here is changed.
                if (parametres.HelpScreensEnabled == true)
                {
                    // cas ou j'ai plus rien dans mon panier et que mon caddie est plus vide
                    if (ListEmpty1.Count == 0 && ListEmpty2.Count > 0)
                    {
                        // No pending items but some already in the cart: the cart-full image and
                        // message are shown.
                        ImgCartFull.IsVisible = true;
                        AdvertCartFull.IsVisible = true;
                    }

                    // cas ou j'ai plus rien dans mon panier et mon caddie
                    else if (ListEmpty1.Count == 0 && ListEmpty2.Count == 0)
                    {
                        // Nothing pending and nothing in the cart: the empty-list visuals are
                        // shown and the cart-full ones hidden, so the two never show together.
                        ImgListEmpty.IsVisible = true;
                        AdvertListEmpty1.IsVisible = true;
                        AdvertListEmpty2.IsVisible = true;
                        ImgCartFull.IsVisible = false;
                        AdvertCartFull.IsVisible = false;

                    }
                }
            }

        }

        /// <summary>
        /// Moves the swiped item to another shopping list chosen by the user. Duplicates in the
        /// target list are refused or resolved through popups, then categories, Panier and
        /// ArtPanier rows are updated, and the display is refreshed as after a delete.
        /// </summary>
        private async void OnChangeSwipeItem_Invoked(object sender, EventArgs e)
        {

            // test si plusieurs liste existe, check liste vide, choix de la liste, vérif doublon move

            #region check les doublons et les listes

            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            // Default category order, replaced below by the target category's order or by a new
            // order after the highest active one.
            int ordercat = 1;
            // The transfer popups set App.transferArt and App.transferArtFav. Both are reset here so
            // a value left over from an earlier move does not let this move through.
            App.transferArt = false;
            App.transferArtFav = false;

            var item = sender as SwipeItem;

            Achat achat = (Achat)item.CommandParameter;

            // listeachats is cleared so that after the Add below, index 0 always holds this move's
            // chosen list.
            listeachats.Clear();

            var query = DB_ListeAchatsList.Where(x => x.NomListe != achat.NomListe);

            // With no other list to move to, only an alert is shown.
            if (query.Count() == 0)
            {
                await DisplayAlert(AppResources.Attention, AppResources.PanierEntrySL02, "OK");
            }
            else // choix de la liste
            {
                // Offers every other list name; Cancel returns the localized Annuler text, and
                // dismissing the sheet can return null. Both cases are filtered out below.
                string resultat = await DisplayActionSheet(AppResources.PanierEntrySL03 + achat.NomListe + AppResources.PanierEntrySL04, AppResources.Annuler, null, query.Select(x => x.NomListe).ToArray());
                newlisteAchat = resultat;
                listeachats.Add(newlisteAchat);

                if (listeachats[0] != AppResources.Annuler & listeachats[0] != null)
                {

                    ReadAllPanierList dbpan = new ReadAllPanierList();
                    DB_PanierList = dbpan.GetAllPanier();

                    // verif si doublon - deplacement caddie en caddie

                    Panier exist100 = DB_PanierList.Where(x => x.NomListe == newlisteAchat && x.Name == achat.Name).FirstOrDefault();

                    // A same-named row already in the target list decides the path: a pending
                    // ("Out") row blocks the move, while an "In" row asks through a popup.
                    if (exist100 != null)
                    {
                        if (exist100.InOut == "Out") // déplacement panier en panier
                        {
                            await DisplayAlert(AppResources.Attention, AppResources.Panier_achatsPage_SL15 + newlisteAchat, "OK");
                            return;
                        }
                        else if (exist100.InOut == "In") // déplacement caddie en caddie
                        {
                            // The popup reads the article name and target list from these App
                            // fields and reports its choice in App.transferArt.
                            App._achatName = achat.Name;
                            App.newListeAchat = newlisteAchat;
                            await ShowTransferPopupAsync();
                            // The move continues only when the popup set App.transferArt to true.
                            if (App.transferArt == false)
                            {
                                return;
                            }
                        }
                    }
                    else // déplacement init
                    {
                        // The target has no Panier row of that name; a favourite article row there
                        // triggers the favourites popup instead.
                        ArtPanier exist101 = DB_ArtPanierList.Where(x => x.NomListe == newlisteAchat && x.Name == achat.Name).FirstOrDefault();
                        if (exist101 != null)
                        {
                            if (exist101.IsFav == true)
                            {
                                App._achatName = achat.Name;
                                App.newListeAchat = newlisteAchat;
                                // The quantity is passed as well so the popup can act on it.
                                App.qteArt = achat.QteArt;
                                await ShowTransferFavPopupAsync();

                                // The move continues if the popup set either transfer flag.
                                if (App.transferArt == false & App.transferArtFav == false)
                                {
                                    return;
                                }
                            }
                        }
                    }
                    #endregion

                    #region mise a jour de la nouvelle liste Panier Liste et ArtPanier

                    ReadAllCategotriList dbcatliste = new ReadAllCategotriList();
                    DB_CategotriList = dbcatliste.GetAllCategotri();

                    // mise a jour ou écriture des categories de la nouvelle liste
                    Categotri existcat = DB_CategotriList.Where(x => x.NomListe == listeachats[0] & x.NomCat == achat.NomCat).FirstOrDefault();
                    // An active target category keeps its existing order.
                    if (existcat.IsActive == true)
                    {
                        ordercat = existcat.OrdreCat;
                    }
                    else
                    {
                        // Otherwise the category is placed after the highest active order of the
                        // target list. Active orders 1, 3 and 4 give 5. Starting max at 1 means a
                        // list with no active category gives 2.
                        int max = 1;

                        var query2 = DB_CategotriList.Where(x => x.NomListe == listeachats[0] & x.IsActive == true);
                        foreach (var cpr in query2)
                        {
                            if (cpr.OrdreCat > max)
                            {
                                max = cpr.OrdreCat;
                            }
                        }
                        ordercat = max + 1;
                    }

                    // The category is saved as active with the chosen order, so the moved item's
                    // group shows in the target list.
                    existcat.OrdreCat = ordercat;
                    existcat.IsActive = true;
                    await App.Database.SaveCategotriAsync(existcat);

                    // The Panier row keeps its identity and is re-pointed to the target list
                    // instead of being deleted and recreated.
                    Panier panier_exist = DB_PanierList.Where(x => x.NomListe == achat.NomListe && x.Name == achat.Name).FirstOrDefault();

                    // mise à jour dans ma liste panier

                    panier_exist.NomListe = listeachats[0]; // attribution en fonction du choix
                    panier_exist.OrdreCat = ordercat;
                    // IsMoved makes OnEditSwipeItem_Invoked refuse to edit this row later.
                    panier_exist.IsMoved = true;
                    panier_exist.TotalVisible = false;
                    await App.Database.SavePanierAsync(panier_exist);

                    // mise à jour dans ma liste des articles
                    ReadAllArtPanierList dbrefresh = new ReadAllArtPanierList();
                    // Fetched again after the Panier save so the article rows edited below are
                    // current.
                    DB_ArtPanierList = dbrefresh.GetAllArtPanier();

                    // supprime l'article dans la liste antérieure
                    ArtPanier art_prev_exist = DB_ArtPanierList.Where(x => x.NomListe == achat.NomListe && x.Name == achat.Name).FirstOrDefault();
                    // The article in the source list is unselected and its quantity cleared.
                    art_prev_exist.IsChk = false;
                    art_prev_exist.QteArt = 0;
                    art_prev_exist.QteVisible = false;
                    art_prev_exist.TotalVisible = false;
                    await App.Database.SaveArtPanierAsync(art_prev_exist);

                    // ajoute l'article dans la nouvelle liste
                    ArtPanier art_exist = DB_ArtPanierList.Where(x => x.NomListe == listeachats[0] & x.Name == achat.Name).FirstOrDefault();
                    // The matching article in the target list is checked and takes over the moved
                    // quantity.
                    art_exist.IsChk = true;
                    art_exist.QteArt = achat.QteArt;
                    art_exist.QteVisible = true;
                    await App.Database.SaveArtPanierAsync(art_exist);

                    // réactive l'affichage de la catégorie de l'article ainsi que tous les articles associés dans ArtPanier

                    var query3 = DB_ArtPanierList.Where(x => x.NomListe == listeachats[0] & x.NomCat == achat.NomCat);
                    // Every article of the same category in the target list is re-activated so the
                    // category shows in full there.
                    foreach (var cpr in query3)
                    {
                        cpr.IsActive = true;
                        await App.Database.SaveArtPanierAsync(cpr);
                    }

                    #endregion

                    #region mise à jour de l'affichage de la liste d'achat ci dessous après déplacement d'une entrée

                    // gestion de l'update de la  liste affichée
                    Achats.Remove(achat);
                    // From here the display refresh matches OnDeleteSwipeItem_Invoked: remove the
                    // row, rebind the list, recompute the total and update the empty-state visuals
                    // for the current list.
                    PanierListView.ItemsSource = GroupedAchats;

                    // Fetched again so the total no longer includes the row now belonging to the
                    // other list.
                    DB_PanierList = dbpan.GetAllPanier();

                    var query4 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat && x.InOut == "Out");

                    if (query4.Any())
                    {
                        total_Achats = 0;
                        foreach (var itempanier in query4)
                        {
                            // Same quantity-times-price sum as after a delete.
                            total_Achats = total_Achats + (itempanier.QteArt * itempanier.Prix);
                        }

                        if (total_Achats == 0)
                        {
                            totaltxt.IsVisible = false;
                            totalAchats.IsVisible = false;
                            devisetxt.IsVisible = false;
                        }
                        else
                        {
                            totalAchats.Text = string.Format("{0:N}", total_Achats);
                            totaltxt.IsVisible = true;
                            totalAchats.IsVisible = true;
                            devisetxt.IsVisible = true;
                        }
                    }
                    else
                    {
                        totaltxt.IsVisible = false;
                        totalAchats.IsVisible = false;
                        devisetxt.IsVisible = false;
                    }

                    // affichage de la fiche " mon panier est vide "

                    var query40 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "Out");
                    List<Panier> ListEmpty1 = new List<Panier>();
                    foreach (var cpr in query40)  // des items dans mon panier
                    {
                        ListEmpty1.Add(cpr);
                    }

                    var query31 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "In"); // des items dans mon caddie

                    List<Panier> ListEmpty2 = new List<Panier>();
                    foreach (var cpr in query31)
                    {
                        ListEmpty2.Add(cpr);
                    }
                    if (parametres.HelpScreensEnabled == true)
                    {
                        // cas ou j'ai plus rien dans mon panier mais je reste dans une liste purement "caddie"
                        if (ListEmpty1.Count == 0 && ListEmpty2.Count > 0)
                        {
                            // The current list has no pending items left but still holds cart
                            // items.
                            ImgCartFull.IsVisible = true;
                            AdvertCartFull.IsVisible = true;
                        }

                        // cas ou j'ai plus rien dans mon panier et mon caddie
                        else if (ListEmpty1.Count == 0 && ListEmpty2.Count == 0)
                        {
                            // Both the basket and the cart of the current list are now empty.
                            ImgListEmpty.IsVisible = true;
                            AdvertListEmpty1.IsVisible = true;
                            AdvertListEmpty2.IsVisible = true;
                            ImgCartFull.IsVisible = false;
                            AdvertCartFull.IsVisible = false;

                        }
                    }
                }
            }


            #endregion
        }

        private void btnDeleteHelpScreen_Clicked(object sender, EventArgs e)
        {
            // Only sets the flag; no view is changed in this handler.
            stopHelpScreen = true;
        }

        private async void btnImgProduct_Clicked(object sender, EventArgs e)
        {

            var item = sender as ImageButton;

            // A sender that is not an ImageButton leaves the handler without opening anything.
            if (item != null)
            {

                // The popup shows the tapped button's row; the list's selected item only when the
                // button has no Achat.
                await Navigation.PushPopupAsync(new PopupProductPage { BindingContext = item.BindingContext as Achat ?? this.PanierListView.SelectedItem });

            }

        }

        private async void OnEditSwipeItem_Invoked(object sender, EventArgs e)
        {

            var item = sender as SwipeItem;
            Achat achat = (Achat)item.CommandParameter;

            // Uses DB_PanierList as it is currently held and matches on the current list and the
            // item name.
            Panier exist2 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat && x.Name == achat.Name).FirstOrDefault();

            // Moved rows open no editor, only an alert.
            if (exist2.IsMoved == true)
            {
                await DisplayAlert(AppResources.Attention, AppResources.Panier_achatsPage_SL16, "OK");
            }
            else
            {
                ArtPanier exist3 = DB_ArtPanierList.Where(x => x.NomListe == App.currentListeAchat && x.Name == achat.Name).FirstOrDefault();
                // The favourite flag is copied from the article row so the editor shows it; the
                // same Achat instance shown in the list is passed, not a copy.
                achat.IsFav = exist3.IsFav;

                await Navigation.PushAsync(new PanierEntry
                {
                    BindingContext = achat
                });
            }
        }

        private async void IconShare_Clicked(object sender, EventArgs e)
        {
            // Read again: "Vider la liste" deletes the rows without refreshing this list.
            DB_PanierList = dbpanier.GetAllPanier();
            var queryI = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "Out");
            // Sharing needs at least one pending item, which also satisfies the non-empty
            // requirement of Message_construction.
            if (queryI.Any())
            {
                Message_construction();

                // The shared text is a title line with the list name, a blank line, then the
                // category-grouped body.
                string content = AppResources.Panier_achatsPage_SL12 + " " + App.currentListeAchat + Environment.NewLine + Environment.NewLine + body;

                // Xamarin.Essentials opens the platform share sheet with this text, title and
                // subject.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Text = content,
                    Title = AppResources.Panier_achatsPage_SL13,
                    Subject = AppResources.Panier_achatsPage_SL14
                });
            }
            else
            {
                await DisplayAlert(AppResources.Attention, AppResources.Panier_achatsPage_SL09, "OK");
            }
        }

        /// <summary>
        /// Shows the loyalty card stored on the current list, or an alert when the list has no card
        /// number.
        /// </summary>
        private async void Fidelity_card_Clicked(object sender, EventArgs e)
        {

            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();

            ListeAchats _achat = DB_ListeAchatsList.Where(x => x.NomListe == App.currentListeAchat).FirstOrDefault();
            // The card number is also kept in App._barcode.
            App._barcode = _achat.BarCNum;
            if (App._barcode == null)
            {
                await DisplayAlert(AppResources.Attention, AppResources.Panier_achatsPage_SL10, "OK");
            }
            else
            {
                // The page is bound to the whole list entry rather than to the barcode alone.
                await Navigation.PushAsync(new FidelityCardViewPage
                {
                    BindingContext = _achat
                });
            }

        }
    }
}
