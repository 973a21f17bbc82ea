/*
 * Shows the cart of the current shopping list. Panier rows whose InOut is "In" are copied into
 * Achat items, grouped by category and bound to PanierListView, and a total of quantity times
 * price is shown with them. OnAppearing loads the parameters, picks help images for the stored
 * wallpaper, builds Achats and GroupedAchats and loads DB_ArtPanierList, so it must run before the
 * handlers, which reuse those fields. The checkbox, the empty and move menus and the delete swipe
 * write Panier and ArtPanier rows through App.Database, then recompute the total and which help
 * image is visible. Rows in different tables are matched by list name plus article name, and "Out"
 * rows stay stored but are not listed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MemoCourses.ViewModels;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Panier_panierPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor to a new Panier that is also the page's BindingContext; the
        /// methods below never read it again.
        /// </summary>
        Models.Panier viewModel;

        /// <summary>
        /// Display rows built in OnAppearing from the current list's "In" entries. The checkbox and
        /// delete handlers remove entries from it, so it must exist before they run.
        /// </summary>
        public ObservableCollection<Models.Achat> Achats { get; set; }

        /// <summary>
        /// Each cached collection is paired with the reader that fills it. A handler either reuses
        /// the cache from the last read or re-reads first, and that choice decides whether it sees
        /// rows saved since then.
        /// </summary>
        ObservableCollection<Models.Panier> DB_PanierList = new ObservableCollection<Models.Panier>();
        ReadAllPanierList dbpanier = new ReadAllPanierList();
        ObservableCollection<Models.Article> DB_ArticleList = new ObservableCollection<Models.Article>();
        ReadAllArticleList dbarticle = new ReadAllArticleList();

        /// <summary>
        /// Wraps Achats and exposes its items as category groups; GroupedAchats is taken from it
        /// and bound to the list view.
        /// </summary>
        ObservableGroupingCollection<string, Models.Achat> _groupingCollectionNomCat; // List Grouping by NomCat
        public ObservableCollection<ViewModels.Grouping<string, Models.Achat>> GroupedAchats;

        /// <summary>
        /// Loaded in OnAppearing and then reused without re-reading by the checkbox, move,
        /// item-selected and edit handlers; the empty and delete handlers refresh it first.
        /// </summary>
        ObservableCollection<Models.ArtPanier> DB_ArtPanierList = new ObservableCollection<Models.ArtPanier>();
        ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();

        ObservableCollection<Models.ListeAchats> DB_ListeAchatsList = new ObservableCollection<Models.ListeAchats>();
        ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();
        ObservableCollection<Models.Parametre> DB_ParametreList = new ObservableCollection<Models.Parametre>();
        ReadAllParametreList dbparametre = new ReadAllParametreList();
        /// <summary>
        /// Replaced in OnAppearing by the first stored parameter row. Its flags control the help
        /// images, the empty-cart prompt and the lock overlay.
        /// </summary>
        Models.Parametre parametres = new Models.Parametre();

        /// <summary>
        /// Sum of quantity times price over the current list's "In" rows, where a stored quantity
        /// of zero counts as one. Handlers recompute or reset it after each change and hide the
        /// three total labels when it is zero.
        /// </summary>
        float total_Achats;
        string imagename;

        public Panier_panierPage()
        {
            InitializeComponent();

            // The page binds to this new Panier instance, and the same instance is kept in
            // viewModel.
            BindingContext = viewModel = new Models.Panier();
        }

        /// <summary>
        /// Rebuilds all page state each time the page becomes visible: help images, Achat rows and
        /// total, grouping and lock overlay. Every handler below depends on fields filled here.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Clears the two static filter strings on App and records this page's name in
            // App.contextImgDisplay before any data is read.
            App.AchatCatFilter = "";
            App.AchatFavCatFilter = "";
            App.contextImgDisplay = "Panier_panierPage";

            try
            {
                DB_ParametreList = dbparametre.GetAllParametre();
            }
            catch
            {
                // If the first read of the parameters throws, the page waits four seconds without
                // blocking the thread and reads once more; a second failure is not caught and ends
                // this handler.
                await Task.Delay(4000);
                DB_ParametreList = dbparametre.GetAllParametre();
            }
            // The settings come from the first parameter row; if no row exists, this index throws.
            parametres = DB_ParametreList[0];
            imagename = parametres.WallpaperName;
            // Each known wallpaper name selects its own pair of empty-cart and full-cart help
            // images. wallpapers_2.png and any unknown name share the same pair.
            switch (imagename)
            {
                case "wallpapers_2.png":
                    ImgArtEmpty.Source = "Avertissement_7vide.png";
                    ImgArtFull.Source = "Avertissement_6art.png";
                    break;
                case "wallpapers_3.png":
                    ImgArtEmpty.Source = "Avertissement_7videBL.png";
                    ImgArtFull.Source = "Avertissement_6artBL.png";
                    break;
                case "wallpapers_4.png":
                    ImgArtEmpty.Source = "Avertissement_7videBR.png";
                    ImgArtFull.Source = "Avertissement_6artBR.png";
                    break;
                case "wallpapers_6.png":
                    ImgArtEmpty.Source = "Avertissement_7videGR.png";
                    ImgArtFull.Source = "Avertissement_6artGR.png";
                    break;

                default:
                    ImgArtEmpty.Source = "Avertissement_7vide.png";
                    ImgArtFull.Source = "Avertissement_6art.png";
                    break;
            }

            // A local reader shadows the field of the same name; the field reader is the one used
            // later by the checkbox handler.
            ReadAllPanierList dbpanier = new ReadAllPanierList();
            DB_PanierList = dbpanier.GetAllPanier();

            // If the reader returns null, the rows are loaded asynchronously from App.Database
            // instead.
            if (DB_PanierList == null)
            {
                DB_PanierList = new ObservableCollection<Models.Panier>(await App.Database.GetPanierAsync());
            }

            // Counts every row of the current list, whatever its InOut value, to tell an empty
            // list from one with rows.
            IEnumerable<Models.Panier> filteredByArticle = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat); // filtre Test if Achats is empty
            List<Models.Panier> FilterTemp = new List<Models.Panier>();
            foreach (Models.Panier article in filteredByArticle)
            {
                FilterTemp.Add(article);
            }
            // Help images for three states, applied only when HelpScreensEnabled is true;
            // otherwise their visibility is left as it was. With 3 rows for the list, 2 "Out" and
            // 1 "In", both images are hidden. With 2 "Out" rows only, the full-cart help shows.
            // With no rows, the empty-cart help shows.
            if (FilterTemp.Count == 0)
            {
                if (parametres.HelpScreensEnabled == true)
                {
                    ImgArtEmpty.IsVisible = true;
                    AdvertArtEmpty2.IsVisible = true;

                    ImgArtFull.IsVisible = false;
                    AdvertArtFull.IsVisible = false;
                }
            }
            else
            {
                if (DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "Out") != null)
                {
                    IEnumerable<Models.Panier> filteredByArticle2 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "In"); // filtre Test if Achats is empty

                    List<Models.Panier> FilterTemp2 = new List<Models.Panier>();
                    foreach (Models.Panier article in filteredByArticle2)
                    {
                        FilterTemp2.Add(article);
                    }
                    if (parametres.HelpScreensEnabled == true)
                    {
                        if (FilterTemp2.Count == 0)
                        {
                            ImgArtEmpty.IsVisible = false;
                            AdvertArtEmpty2.IsVisible = false;

                            ImgArtFull.IsVisible = true;
                            AdvertArtFull.IsVisible = true;
                        }
                        else
                        {
                            ImgArtEmpty.IsVisible = false;
                            AdvertArtEmpty2.IsVisible = false;

                            ImgArtFull.IsVisible = false;
                            AdvertArtFull.IsVisible = false;
                        }
                    }
                }
            }

            if (DB_PanierList == null)
            {
                PanierListView.ItemsSource = await App.Database.GetPanierAsync();
            }
            else
            {
                // A new collection is built on every appearance, so rows changed on other pages
                // appear when the user returns.
                Achats = new ObservableCollection<Models.Achat>();

                DB_ArticleList = dbarticle.GetAllArticle();
                DB_ArtPanierList = dbartpanier.GetAllArtPanier();

                // Only "In" rows of the current list become display rows; "Out" rows are left out
                // of both the list and the total.
                IEnumerable<Models.Panier> enwork = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "In");
                total_Achats = 0f;

                foreach (Models.Panier item in enwork)
                {
                    string _nomliste = item.NomListe;
                    string _itemname = item.Name;
                    float _qte = item.QteArt;
                    float _prix = item.Prix;
                    float _totalart = item.TotalArt;
                    bool _totalvisible = item.TotalVisible;
                    string _note = item.Note;
                    string _nomcat = item.NomCat;
                    int _ordrecat = item.OrdreCat;
                    string _unite = item.UniteMesure;
                    string _inout = item.InOut;
                    bool _ischk = item.IsChk;
                    string _separator = item.Separator;
                    double _namefontsize = item.NameFontSize;
                    Byte[] _image = null;
                    string _colorchkbox = item.ColorChkBox;

                    // The picture comes from the first article with the same name; articles and
                    // cart rows are matched by Name only. With no such article the row has no
                    // picture.
                    _image = DB_ArticleList.Where(x => x.Name == _itemname).FirstOrDefault()?.ImageArt;

                    // Defaults for display and totals: a quantity of 0 becomes 1, and a missing
                    // unit becomes "pièce". For example, a row with QteArt 0 and Prix 2.5 is shown
                    // as 1 pièce and adds 2.5 to the total.
                    if (_qte == 0)
                    {
                        _qte = 1;
                    }
                    if (_unite == null)
                    {
                        _unite = "pièce";
                    }
                    // The separator is set only when there is a non-empty note, so the row shows "
                    // - " before the note and nothing when no note exists.
                    if (_note != null & _note != "")
                    {
                        _separator = " - ";
                    }
                    else
                    {
                        _separator = null;
                    }

                    // IsFav is not copied here; the item-selected and edit handlers set it from
                    // the ArtPanier row before opening the editor. TotalArt is copied as stored,
                    // while the page total uses quantity times price.
                    Achats.Add(new Models.Achat
                    {
                        NomListe = _nomliste,
                        Name = _itemname,
                        QteArt = _qte,
                        Note = _note,
                        NomCat = _nomcat,
                        OrdreCat = _ordrecat,
                        UniteMesure = _unite,
                        Prix = _prix,
                        TotalArt = _totalart,
                        TotalVisible = _totalvisible,

                        InOut = _inout,
                        IsChk = _ischk,
                        Separator = _separator,
                        NameFontSize = _namefontsize,
                        ImageArt = _image,
                        ColorChkBox = _colorchkbox,
                    });

                    // Example: rows with quantity 2 at 1.5 and quantity 0 (counted as 1) at 3 give
                    // 3 + 3 = 6.
                    total_Achats = total_Achats + (_qte * _prix);
                }
                if (total_Achats != 0)
                {
                    // The "N" format groups thousands and rounds according to the current culture;
                    // in en-US, 1234.5 is shown as "1,234.50".
                    totalAchats.Text = string.Format("{0:N}", total_Achats); //N => Decimal 2 number
                    totaltxt.IsVisible = true;
                    totalAchats.IsVisible = true;
                    devisetxt.IsVisible = true;
                }
                else
                {
                    totaltxt.IsVisible = false;
                    totalAchats.IsVisible = false;
                    devisetxt.IsVisible = false;
                }
                // Achats is grouped by NomCat, and CatSorter sets the group order. GroupedAchats
                // is then the collection the list view shows.
                _groupingCollectionNomCat = new ObservableGroupingCollection<string, Models.Achat>(Achats);
                _groupingCollectionNomCat
                 .ArrangeItems(new CatSorter(), achat => achat.NomCat);
                GroupedAchats = _groupingCollectionNomCat.Items;

                if (DB_PanierList == null)
                {
                    PanierListView.ItemsSource = await App.Database.GetPanierAsync();
                }
                else
                {
                    PanierListView.ItemsSource = GroupedAchats;
                }
            }
            // The lock overlay is visible only when both PanierLocked and PanierLockedOn are true.
            if (parametres.PanierLocked == true)
            {
                if (parametres.PanierLockedOn == true)
                {
                    fondAI.IsVisible = true;
                }
                else
                {
                    fondAI.IsVisible = false;
                }
            }
            else
            {
                fondAI.IsVisible = false;
            }

            base.OnDisappearing();
        }
        #region BUTTONS
        /// <summary>
        /// Runs when an item's checkbox changes. It moves the matching Panier row to "Out", updates
        /// the ArtPanier row, removes the item from the display and recomputes the total and help
        /// images.
        /// </summary>
        private async void chkBoxPanierIn_CheckChanged(object sender, EventArgs e)
        {
            var checkbox = (Plugin.InputKit.Shared.Controls.CheckBox)sender;

            // Panier rows are re-read here, but DB_ArtPanierList below is still the copy loaded in
            // OnAppearing.
            DB_PanierList = dbpanier.GetAllPanier();
            Models.Achat achat = (checkbox as BindableObject).BindingContext as Models.Achat;
            if (achat != null)
            {
                // xpanoItem is an element of DB_PanierList itself, so setting its InOut to "Out"
                // also changes what the later filters in this handler see.
                Models.Panier xpanoItem = DB_PanierList.Where(x => x.Name == achat.Name & x.NomListe == achat.NomListe).FirstOrDefault();
                if (xpanoItem != null)
                {
                    xpanoItem.InOut = "Out";
                    // The Panier row's IsChk mirrors the checkbox value carried by the Achat.
                    if (achat.IsChk == true)
                    {
                        xpanoItem.IsChk = true;
                    }
                    else
                    {
                        xpanoItem.IsChk = false;
                    }
                }
                await App.Database.SavePanierAsync(xpanoItem);

                Models.ArtPanier xapoItem = DB_ArtPanierList.Where(x => x.Name == achat.Name & x.NomListe == achat.NomListe).FirstOrDefault();
                if (xapoItem != null)
                {
                    // The ArtPanier row gets the opposite state. A checked item clears its flag,
                    // quantity and quantity display, and an unchecked one marks it with the item's
                    // quantity.
                    if (achat.IsChk == true)
                    {
                        xapoItem.IsChk = false;
                        xapoItem.QteArt = 0;
                        xapoItem.QteVisible = false;
                    }
                    else
                    {
                        xapoItem.IsChk = true;
                        xapoItem.QteArt = achat.QteArt;
                        xapoItem.QteVisible = true;
                    }
                }
                await App.Database.SaveArtPanierAsync(xapoItem);

                // The item is removed from Achats, the grouping source, and the list is bound
                // again to GroupedAchats.
                Achats.Remove(achat);
                PanierListView.ItemsSource = GroupedAchats;

                // The row just changed is already "Out" in memory, so it drops out of this filter
                // without another read. Example: remaining "In" rows with quantity 0 at 2.5 and
                // quantity 3 at 1.2 give 2.5 + 3.6 = 6.1.
                IEnumerable<Models.Panier> enwork = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "In");
                if (enwork.Any())
                {
                    total_Achats = 0;
                    foreach (Models.Panier item in enwork)
                    {
                        // As in the display step, a stored quantity of zero counts as one.
                        total_Achats = total_Achats + ((item.QteArt == 0 ? 1 : item.QteArt) * item.Prix);
                    }
                    if (total_Achats == 0)
                    {
                        totaltxt.IsVisible = false;
                        totalAchats.IsVisible = false;
                        devisetxt.IsVisible = false;
                    }
                    else
                    {
                        totalAchats.Text = string.Format("{0:N}", total_Achats); //N => Decimal 2 number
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

                // Help images change only when the list has "Out" rows. If "In" rows remain too,
                // the images are hidden when help screens are enabled.
                IEnumerable<Models.Panier> filtered4 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "Out"); // filtre Test if Achats is empty
                if (filtered4.Any())
                {
                    IEnumerable<Models.Panier> filteredByArticle = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "In"); // filtre Test if Achats is empty
                    if (filteredByArticle.Any())
                    {
                        List<Models.Panier> FilterTemp = new List<Models.Panier>();
                        foreach (Models.Panier p in filteredByArticle)
                        {
                            FilterTemp.Add(p);
                        }

                        if (parametres.HelpScreensEnabled == true)
                        {
                            if (FilterTemp.Count == 0)
                            {
                                ImgArtFull.IsVisible = true;
                                AdvertArtFull.IsVisible = true;
                            }
                            else
                            {
                                ImgArtFull.IsVisible = false;
                                AdvertArtFull.IsVisible = false;
                            }
                        }
                    }
                    else
                    {
                        // With "Out" rows and no "In" rows left, the full-cart help is shown; this
                        // branch does not check HelpScreensEnabled.
                        ImgArtFull.IsVisible = true;
                        AdvertArtFull.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the entry page for a tapped row. IsFav is copied from the matching ArtPanier row
        /// first, because the Achat was built without it.
        /// </summary>
        private async void PanierListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                Models.Achat hitem = (Models.Achat)e.SelectedItem;
                Models.ArtPanier xapoItem = DB_ArtPanierList.Where(x => x.NomListe == App.currentListeAchat & x.Name == hitem.Name).FirstOrDefault();
                hitem.IsFav = xapoItem.IsFav;
                await Navigation.PushAsync(new PanierEntry { BindingContext = e.SelectedItem as Models.Achat });
            }
        }
        /// <summary>
        /// Empties the cart of the current list. It resets matching ArtPanier rows, deletes the
        /// "In" Panier rows, clears the display and total and chooses the help images again.
        /// </summary>
        private async void menuEmpty_Clicked(object sender, EventArgs e)
        {
            bool answer = true;
            // answer starts as true, so with EmptyCartConfirm off the cart is emptied without
            // asking; a "Non" reply leaves everything unchanged.
            if (parametres.EmptyCartConfirm == true)
            {
                answer = await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.Panier_panierPageSL01, Resx.AppResources.Oui, Resx.AppResources.Non);
            }

            if (answer == true)
            {
                ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();
                DB_ArtPanierList = dbartpanier.GetAllArtPanier();
                IEnumerable<Models.ArtPanier> filtered = DB_ArtPanierList.Where(x => x.NomListe == App.currentListeAchat);
                // DB_PanierList still holds the rows from its last read, taken before the
                // deletions below, so this "In" check has to run first. An article with only an
                // "Out" row keeps its ArtPanier state.
                foreach (Models.ArtPanier items in filtered)
                {
                    if (DB_PanierList.Any(x => x.NomListe == App.currentListeAchat && x.Name == items.Name && x.InOut == "In"))
                    {
                        items.IsChk = false;
                        items.QteArt = 0;
                        items.QteVisible = false;
                        await App.Database.SaveArtPanierAsync(items);
                    }
                }

                ReadAllPanierList dbpanier = new ReadAllPanierList();
                DB_PanierList = dbpanier.GetAllPanier();
                // Only "In" rows are deleted; the list's "Out" rows stay stored, so the list can
                // still count as non-empty below.
                IEnumerable<Models.Panier> filtered2 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "In"); // filtre Test if Achats is empty
                foreach (var item in filtered2)
                {
                    await App.Database.DeletePanierAsync(item);
                }

                // The groups are cleared directly, and this handler does not clear Achats itself.
                GroupedAchats.Clear();
                PanierListView.ItemsSource = GroupedAchats;

                // Re-read after the deletions so the help image checks see only the rows that
                // remain.
                dbpanier = new ReadAllPanierList();
                DB_PanierList = dbpanier.GetAllPanier();

                if (DB_PanierList == null)
                {
                    DB_PanierList = new ObservableCollection<Models.Panier>(await App.Database.GetPanierAsync());
                }

                IEnumerable<Models.Panier> filteredByArticle = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat); // filtre Test if Achats is empty
                List<Models.Panier> FilterTemp = new List<Models.Panier>();
                foreach (Models.Panier article in filteredByArticle)
                {
                    FilterTemp.Add(article);
                }
                if (FilterTemp.Count == 0)
                {
                    if (parametres.HelpScreensEnabled == true)
                    {
                        ImgArtEmpty.IsVisible = true;
                        AdvertArtEmpty2.IsVisible = true;

                        ImgArtFull.IsVisible = false;
                        AdvertArtFull.IsVisible = false;
                    }
                }
                else
                {
                    if (DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "Out") != null)
                    {
                        IEnumerable<Models.Panier> filteredByArticle2 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "In"); // filtre Test if Achats is empty

                        List<Models.Panier> FilterTemp2 = new List<Models.Panier>();
                        foreach (Models.Panier article in filteredByArticle2)
                        {
                            FilterTemp2.Add(article);
                        }
                        if (parametres.HelpScreensEnabled == true)
                        {
                            if (FilterTemp2.Count == 0)
                            {
                                ImgArtEmpty.IsVisible = false;
                                AdvertArtEmpty2.IsVisible = false;

                                ImgArtFull.IsVisible = true;
                                AdvertArtFull.IsVisible = true;
                            }
                            else
                            {
                                ImgArtFull.IsVisible = false;
                                AdvertArtFull.IsVisible = false;
                            }
                        }
                    }
                }
                // After emptying, the cart holds no "In" rows, so the total is reset and hidden,
                // also when the list has nothing left.
                total_Achats = 0;
                totaltxt.IsVisible = false;
                totalAchats.IsVisible = false;
                devisetxt.IsVisible = false;
            }// End if answer
        }

        /// <summary>
        /// Moves every "In" row of the current list to "Out". The matching ArtPanier row is marked
        /// checked with the row's quantity, and the Panier row is unchecked; then the display is
        /// cleared and the help images are chosen again.
        /// </summary>
        private async void menuMve_Clicked(object sender, EventArgs e)
        {
            #region Met à jour l'article panier
            ReadAllPanierList dbpanier = new ReadAllPanierList();
            DB_PanierList = dbpanier.GetAllPanier();

            IEnumerable<Models.Panier> filteredByArticle = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat && x.InOut == "In"); // filtre Test if Achats is empty
            foreach (Models.Panier item in filteredByArticle)
            {
                // Uses DB_ArtPanierList as loaded in OnAppearing. A Panier row with no matching
                // ArtPanier row is still moved.
                Models.ArtPanier xapoItem = DB_ArtPanierList.Where(x => x.NomListe == App.currentListeAchat && x.Name == item.Name).FirstOrDefault();
                if (xapoItem != null)
                {
                    // The stored quantity is copied as it is, so a row saved with 0 gives the
                    // ArtPanier row 0, not the 1 shown in the list.
                    xapoItem.QteArt = item.QteArt;
                    xapoItem.QteVisible = true;
                    xapoItem.IsChk = true;
                    await App.Database.SaveArtPanierAsync(xapoItem);
                }

                item.InOut = "Out";
                item.IsChk = false;
                await App.Database.SavePanierAsync(item);
            }
            #endregion
            // After the move the list holds no "In" rows, so the display groups are cleared.
            GroupedAchats.Clear();
            PanierListView.ItemsSource = GroupedAchats;

            dbpanier = new ReadAllPanierList();
            DB_PanierList = dbpanier.GetAllPanier();

            if (DB_PanierList == null)
            {
                DB_PanierList = new ObservableCollection<Models.Panier>(await App.Database.GetPanierAsync());
            }

            IEnumerable<Models.Panier> filteredByArticle2 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat); // filtre Test if Achats is empty
            List<Models.Panier> FilterTemp2 = new List<Models.Panier>();
            foreach (Models.Panier article in filteredByArticle2)
            {
                FilterTemp2.Add(article);
            }
            if (FilterTemp2.Count == 0)
            {
                if (parametres.HelpScreensEnabled == true)
                {
                    ImgArtEmpty.IsVisible = true;
                    AdvertArtEmpty2.IsVisible = true;

                    ImgArtFull.IsVisible = false;
                    AdvertArtFull.IsVisible = false;
                }
            }
            else
            {
                if (DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "Out") != null)
                {
                    IEnumerable<Models.Panier> filteredByArticle3 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "In"); // filtre Test if Achats is empty
                    List<Models.Panier> FilterTemp3 = new List<Models.Panier>();
                    foreach (Models.Panier p in filteredByArticle3)
                    {
                        FilterTemp3.Add(p);
                    }
                    if (parametres.HelpScreensEnabled == true)
                    {
                        if (FilterTemp3.Count == 0)
                        {
                            ImgArtEmpty.IsVisible = false;
                            AdvertArtEmpty2.IsVisible = false;

                            ImgArtFull.IsVisible = true;
                            AdvertArtFull.IsVisible = true;
                        }
                        else
                        {
                            ImgArtFull.IsVisible = false;
                            AdvertArtFull.IsVisible = false;
                        }
                    }
                }
                // The total is reset only when the list still has rows; if it has none, the total
                // labels keep their previous state.
                total_Achats = 0;
                totaltxt.IsVisible = false;
                totalAchats.IsVisible = false;
                devisetxt.IsVisible = false;
            }
        }

        // SwipeView
        private async void OnEditSwipeItem_Invoked(object sender, EventArgs e)
        {
            // The swipe item's CommandParameter carries the Achat of the row being edited.
            SwipeItem swipeItem = sender as SwipeItem;
            Models.Achat achat = (Models.Achat)swipeItem.CommandParameter;
            // The lookup uses DB_PanierList as last read. Rows flagged IsMoved get an alert
            // instead of the entry page.
            Models.Panier xpanItem = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat && x.Name == achat.Name).FirstOrDefault();
            if (xpanItem.IsMoved)
            {
                await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.Panier_panierPage_SL16, "OK");
            }
            else
            {
                Models.ArtPanier xapoItem = DB_ArtPanierList.Where(x => x.NomListe == App.currentListeAchat && x.Name == achat.Name).FirstOrDefault();
                // As in the item-selected handler, IsFav comes from the ArtPanier row so the entry
                // page shows the favourite state.
                achat.IsFav = xapoItem.IsFav;
                await Navigation.PushAsync(new PanierEntry { BindingContext = achat });
            }
        }

        /// <summary>
        /// Deletes one item from the cart. Its ArtPanier row is reset, its Panier row is deleted,
        /// and the total and help images are recomputed from a fresh read.
        /// </summary>
        private async void OnDeleteSwipeItem_Invoked(object sender, EventArgs e)
        {
            SwipeItem swipeItem = sender as SwipeItem;
            Models.Achat achat = (Models.Achat)swipeItem.CommandParameter;
            // ArtPanier rows are re-read here, so the reset works on current data, not the copy
            // from OnAppearing.
            ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();
            DB_ArtPanierList = dbartpanier.GetAllArtPanier();
            Models.ArtPanier xapoItem = DB_ArtPanierList.Where(x => x.Name == achat.Name & x.NomListe == achat.NomListe).FirstOrDefault();
            if (xapoItem != null)
            {
                // Resetting clears the flag, the quantity and the quantity display, the same as an
                // unchecked item in the empty-cart handler.
                xapoItem.IsChk = false;
                xapoItem.QteArt = 0;
                xapoItem.QteVisible = false;
                xapoItem.QteArt = 0;
            }
            await App.Database.SaveArtPanierAsync(xapoItem);
            ReadAllPanierList dbpanier = new ReadAllPanierList();
            DB_PanierList = dbpanier.GetAllPanier();
            // The Panier row is matched by the Achat's own NomListe and Name. The display and
            // total change only when such a row exists.
            Models.Panier paniertem = DB_PanierList.Where(x => x.NomListe == achat.NomListe & x.Name == achat.Name).FirstOrDefault();
            if (paniertem != null)
            {
                await App.Database.DeletePanierAsync(paniertem);
                Achats.Remove(achat);
                PanierListView.ItemsSource = GroupedAchats;

                // Read again after the deletion so the total and the counts below leave out the
                // deleted row.
                DB_PanierList = dbpanier.GetAllPanier();

                IEnumerable<Models.Panier> enwork = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat && x.InOut == "In");
                if (enwork != null)
                {
                    total_Achats = 0;
                    foreach (Models.Panier item in enwork)
                    {
                        total_Achats = total_Achats + ((item.QteArt == 0 ? 1 : item.QteArt) * item.Prix);
                    }
                    if (total_Achats == 0)
                    {
                        totaltxt.IsVisible = false;
                        totalAchats.IsVisible = false;
                        devisetxt.IsVisible = false;
                    }
                    else
                    {
                        totalAchats.Text = string.Format("{0:N}", total_Achats); //N => Decimal 2 number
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

                IEnumerable<Models.Panier> filteredByArticle2 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "Out"); // filtre Test if Achats is empty
                List<Models.Panier> FilterTemp = new List<Models.Panier>();
                foreach (Models.Panier article in filteredByArticle2)
                {
                    FilterTemp.Add(article);
                }
                IEnumerable<Models.Panier> filteredByArticle3 = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "In"); // filtre Test if Achats is empty
                List<Models.Panier> FilterTemp3 = new List<Models.Panier>();
                foreach (Models.Panier p in filteredByArticle3)
                {
                    FilterTemp3.Add(p);
                }

                if (parametres.HelpScreensEnabled == true)
                {
                    // Three cases: with no rows left, the empty-cart help shows; with only "Out"
                    // rows, the full-cart help shows; while "In" rows remain, the images are not
                    // changed.
                    if (FilterTemp.Count == 0 && FilterTemp3.Count == 0) // Affiche AI
                    {
                        ImgArtEmpty.IsVisible = true;
                        AdvertArtEmpty2.IsVisible = true;
                        ImgArtFull.IsVisible = false;
                        AdvertArtFull.IsVisible = false;
                    }
                    else if (FilterTemp.Count > 0 && FilterTemp3.Count == 0)   // Affiche AI articles in cart
                    {
                        ImgArtEmpty.IsVisible = false;
                        AdvertArtEmpty2.IsVisible = false;
                        ImgArtFull.IsVisible = true;
                        AdvertArtFull.IsVisible = true;
                    }
                }
            }
        }// END menu SwipeView
        /// <summary>
        /// Opens the fidelity card of the current list. The list's BarCNum is stored in
        /// App._barcode, and the card page is bound to the list row.
        /// </summary>
        private async void Fidelity_card_Clicked(object sender, EventArgs e)
        {
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            Models.ListeAchats listeachatsItem2 = DB_ListeAchatsList.Where(x => x.NomListe == App.currentListeAchat).FirstOrDefault();

            App._barcode = listeachatsItem2.BarCNum;
            // Only a null number counts as no card and shows the alert; any other value, including
            // an empty string, opens the card page.
            if (App._barcode == null)
            {
                await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.Panier_achatsPage_SL10, "OK");
            }
            else
            {
                await Navigation.PushAsync(new FidelityCardViewPage { BindingContext = listeachatsItem2 });
            }
        }
        /// <summary>
        /// Opens a popup page for the product whose image button was tapped.
        /// </summary>
        private async void btnImgProduct_Clicked(object sender, EventArgs e)
        {
            var Img = sender as ImageButton;
            // Only ImageButton senders open the popup; any other sender is ignored.
            if (Img != null)
            {
                var achat = Img.BindingContext as Models.Achat;
                // The popup shows the tapped button's row; the list's selected item only when the
                // button has no Achat.
                await Navigation.PushPopupAsync(new PopupProductPage { BindingContext = achat ?? PanierListView.SelectedItem });
            }
        }
        #endregion
    }
}
