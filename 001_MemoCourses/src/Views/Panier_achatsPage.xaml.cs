/*
 * Shows the items of the current shopping list (App.currentListeAchat) grouped by category, with a
 * price total, hint screens, a lock overlay and an empty-all action. OnAppearing rebuilds the
 * whole view each time the page shows. It reads the Panier rows, then loads the single settings
 * record or creates and saves a default one. It joins each "Out" row with its ArtPanier and
 * Article records to build Achat entries, then groups them by NomCat. The button handlers use the
 * settings object that OnAppearing loads, so they depend on it having run first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MemoCourses.Models;
using MemoCourses.Resx;
using MemoCourses.Services;
using MemoCourses.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Linq;
using System.Collections.ObjectModel;
using ZXing;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Panier_achatsPage : ContentPage
    {
        /// <summary>
        /// Bound as the page's BindingContext; a fresh, empty Panier is made in the constructor.
        /// </summary>
        Panier viewModel;
        public string ItemColor;
        public bool stopHelpScreen = false;

        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ReadAllPanierList dbpanier = new ReadAllPanierList();

        ObservableCollection<Article> DB_ArticleList = new ObservableCollection<Article>();
        ReadAllArticleList dbarticle = new ReadAllArticleList();

        /// <summary>
        /// Rebuilt on every OnAppearing from Achats; its Items collection becomes GroupedAchats.
        /// </summary>
        ObservableGroupingCollection<string, Achat> _groupingCollectionNomCat;
        /// <summary>
        /// This is the ItemsSource of PanierListView; menuEmptyAll_Clicked clears it in place so
        /// the list empties without a reload.
        /// </summary>
        public ObservableCollection<Grouping<string, Achat>> GroupedAchats;
        public ObservableCollection<Achat> Achats { get; set; }

        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();

        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();
        ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();

        ObservableCollection<Categotri> DB_CategotriList = new ObservableCollection<Categotri>();

        private List<string> adresses;
        private string body;
        private string destinataire;
        /// <summary>
        /// Sum of QteArt * Prix over the listed entries, e.g. 2 × 1.50 plus 1 × 3.00 gives 6.00;
        /// reset to 0 at the start of each rebuild.
        /// </summary>
        private float total_Achats;
        private List<string> listeachats;
        private string newlisteAchat;
        private Achat _achat;

        ObservableCollection<Destinataire> DB_DestList = new ObservableCollection<Destinataire>();
        ReadAllDestinataireList dbDest = new ReadAllDestinataireList();

        ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        ReadAllParametreList dbparametre = new ReadAllParametreList();

        /// <summary>
        /// The settings record shared by the lock buttons and empty-all; it is set only in
        /// OnAppearing.
        /// </summary>
        Parametre parametres;
        string imagename;
        private bool isPopupOpen;

        public Panier_achatsPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new Panier();
            // Each list starts with one element, which is null here because destinataire and
            // newlisteAchat have no value yet.
            adresses = new List<string> { destinataire };
            listeachats = new List<string> { newlisteAchat };
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // These App-wide values are set before the first await, so they already hold while the
            // database reads below are pending.
            App.AchatCatFilter = "";
            App.AchatFavCatFilter = "";
            App.contextImgDisplay = "Panier_achatsPage";

            // This local reader hides the field of the same name; a new one is made on each
            // appearance.
            ReadAllPanierList dbpanier = new ReadAllPanierList();
            DB_PanierList = dbpanier.GetAllPanier();
            if (DB_PanierList == null)
            {
                // When the synchronous reader returns null, the rows are read asynchronously
                // instead.
                DB_PanierList = new ObservableCollection<Panier>(await App.Database.GetPanierAsync());
            }
            var qP = from x in DB_PanierList where x.NomListe == App.currentListeAchat select x;
            List<Panier> pan = new List<Panier>();
            foreach (var item in qP)
            {
                pan.Add(item);
            }

            //--------------------
            //Contrôle Parametre--
            //--------------------
            try
            {
                // If the first settings read throws, the page waits 4 seconds without blocking the
                // UI thread and tries once more. An exception on the second try is not caught and
                // escapes this async void handler.
                DB_ParametreList = dbparametre.GetAllParametre();
            }
            catch
            {
                await Task.Delay(4000);
                DB_ParametreList = dbparametre.GetAllParametre();
            }
            // Only the first stored settings row is used; a count of zero means no settings exist
            // yet.
            if (DB_ParametreList.Count() != 0)
            {
                parametres = DB_ParametreList[0];
            }
            else
            {
                // With no stored settings, the user is warned, then defaults are filled in and
                // saved, so the next appearance finds a row.
                await DisplayAlert(AppResources.Attention, AppResources.Panier_achatsPage_SL01, "OK");
                // An object kept from an earlier appearance is reused and overwritten with the
                // defaults; a new one is made only when none exists.
                if (parametres == null)
                {
                    parametres = new Parametre();
                }
                parametres.HelpScreensEnabled = true;
                parametres.HelpScreenTxtColor = "Black";
                parametres.DarkModeEnabled = false;
                parametres.DarkModeTxtColor = "Gray";
                parametres.AutoScreenLockEnabled = false;
                parametres.AutoScreenLockTxtColor = "Black";
                parametres.NameTextSize = "18";
                parametres.TriAlpha = false;
                parametres.SortCat = "T";
                parametres.SortCatFav = "T";
                parametres.SortCatListFav = "T";
                parametres.PanierLocked = false;
                parametres.PanierLockedOn = false;
                parametres.Language = "FR";
                await App.Database.SaveParametreAsync(parametres);
            }

            // artInCart holds the list's rows marked "In"; it is used only below to choose which
            // hint screen shows.
            var q = from x in DB_PanierList where x.NomListe == App.currentListeAchat && x.InOut == "In" select x;
            List<Panier> artInCart = new List<Panier>();
            foreach (var item in q)
            {
                artInCart.Add(item);
            }

            Achats = new ObservableCollection<Achat>();
            DB_ArticleList = dbarticle.GetAllArticle();
            DB_ArtPanierList = dbartpanier.GetAllArtPanier();
            // Only rows marked "Out" become visible entries; each is matched on list name and item
            // name against ArtPanier.
            var qAchats = from x in DB_PanierList where x.NomListe == App.currentListeAchat && x.InOut == "Out" select x;
            total_Achats = 0;
            foreach (Panier item in qAchats)
            {
                var qartP = from x in DB_ArtPanierList where x.NomListe == item.NomListe && x.Name == item.Name select x;
                var artP = qartP.FirstOrDefault();
                // A row without an ArtPanier match is reported by name and deleted from the
                // database, and it adds nothing to the list or the total.
                if (artP == null)
                {
                    var atxt = AppResources.Panier_achatsPage_SL02 + item.Name + AppResources.Panier_achatsPage_SL03;
                    await DisplayAlert(AppResources.Attention, atxt, "OK");
                    await App.Database.DeletePanierAsync(item);
                }
                else
                {
                    // IsFav comes from the ArtPanier record; every other field is copied from the
                    // Panier row.
                    var IsFav = artP.IsFav;
                    var NumList = item.NomListe;
                    var Name = item.Name;
                    var QteArt = item.QteArt;
                    var Prix = item.Prix;
                    var TotalArt = item.TotalArt;
                    var TotalVisible = item.TotalVisible;
                    var Note = item.Note;
                    var NomCat = item.NomCat;
                    var OrdreCat = item.OrdreCat;
                    var UniteMesure = item.UniteMesure;
                    var InOut = item.InOut;
                    var IsChk = item.IsChk;
                    var Separator = item.Separator;
                    var NameFontSize = item.NameFontSize;
                    byte[] ImageArt = null;
                    string CBColor = item.ColorChkBox;

                    // The Article is found by name alone, taking the first match, and supplies the
                    // image.
                    var qArt = from x in DB_ArticleList where x.Name == Name select x;
                    var art = qArt.FirstOrDefault();
                    if (art != null)
                    {
                        ImageArt = art.ImageArt;
                        // These fixes change only the displayed copy, not the stored row; a
                        // quantity of 0 counts as 1, so Prix 2.50 with QteArt 0 adds 2.50 to the
                        // total.
                        if (QteArt == 0) { QteArt = 1; };
                        if (UniteMesure == null) { UniteMesure = "pièce"; }
                        // Separator is " - " only when the note has text; otherwise it becomes
                        // null, whatever the row held.
                        if ((Note != null) && (Note != "")) { Separator = " - "; } else { Separator = null; }
                        Achats.Add(new Achat { NomListe = NumList, Name = Name, QteArt = QteArt, Note = Note, NomCat = NomCat, OrdreCat = OrdreCat, UniteMesure = UniteMesure, Prix = Prix, TotalArt = TotalArt, TotalVisible = TotalVisible, InOut = InOut, IsChk = IsChk, IsFav = IsFav, Separator = Separator, NameFontSize = NameFontSize, ImageArt = ImageArt, ColorChkBox = CBColor });
                        total_Achats = total_Achats + (QteArt * Prix);
                    }
                    // With no Article of that name, the user is warned, and the row stays in the
                    // database but gives no entry and no price.
                    if (art == null)
                    {
                        var ntxt = AppResources.Panier_achatsPage_SL04 + Name + AppResources.Panier_achatsPage_SL05;
                        await DisplayAlert(AppResources.Attention, ntxt, "OK");
                    }
                }
            }
            // The total labels hide when the sum is exactly zero, which also happens when every
            // listed entry has price 0.
            if (total_Achats != 0)
            {
                // "N" formats with group separators and two decimals in the current culture, e.g.
                // 1234.5 gives "1,234.50" under en-US.
                totalAchats.Text = String.Format("{0:N}", total_Achats);
                totaltxt.IsVisible = true;
                totalAchats.IsVisible = true;
                devisetxt.IsVisible = true;
            }
            else
            {
                totaltxt.IsVisible = false;
                totalAchats.IsVisible = false;
                devisetxt.IsVisible = false;
            };
            // The grouping is built only after Achats is complete; CatSorter orders the groups
            // keyed by NomCat.
            _groupingCollectionNomCat = new ObservableGroupingCollection<string, Achat>(Achats);
            _groupingCollectionNomCat.ArrangeItems(new CatSorter(), x => x.NomCat);
            GroupedAchats = _groupingCollectionNomCat.Items;

            // DB_PanierList is filled from the async read above when GetAllPanier returns null,
            // so it is not null here and the grouped items are shown.
            if (DB_PanierList == null)
            {
                PanierListView.ItemsSource = await App.Database.GetPanierAsync();
            }
            else
            {
                PanierListView.ItemsSource = GroupedAchats;
            }

            // Nothing listed and nothing "In" shows the empty-list hint; nothing listed but some
            // "In" rows shows the full-cart hint; any listed entry hides both. Hints appear only
            // when HelpScreensEnabled is on.
            if ((GroupedAchats.Count == 0) & (artInCart.Count == 0))
            {
                if (parametres.HelpScreensEnabled)
                {
                    ImgListEmpty.IsVisible = true;
                    AdvertListEmpty1.IsVisible = true;
                    AdvertListEmpty2.IsVisible = true;
                    ImgCartFull.IsVisible = false;
                    AdvertCartFull.IsVisible = false;
                }
                else
                {
                    ImgListEmpty.IsVisible = false;
                    AdvertListEmpty1.IsVisible = false;
                    AdvertListEmpty2.IsVisible = false;
                    ImgCartFull.IsVisible = false;
                    AdvertCartFull.IsVisible = false;
                }
            }
            else if ((GroupedAchats.Count == 0) && (artInCart.Count != 0))
            {
                if (parametres.HelpScreensEnabled)
                {
                    ImgListEmpty.IsVisible = false;
                    AdvertListEmpty1.IsVisible = false;
                    AdvertListEmpty2.IsVisible = false;
                    ImgCartFull.IsVisible = true;
                    AdvertCartFull.IsVisible = true;
                }
                else
                {
                    ImgListEmpty.IsVisible = false;
                    AdvertListEmpty1.IsVisible = false;
                    AdvertListEmpty2.IsVisible = false;
                    ImgCartFull.IsVisible = false;
                    AdvertCartFull.IsVisible = false;
                }
            }
            else
            {
                ImgListEmpty.IsVisible = false;
                AdvertListEmpty1.IsVisible = false;
                AdvertListEmpty2.IsVisible = false;
                ImgCartFull.IsVisible = false;
                AdvertCartFull.IsVisible = false;
            }

            // PanierLocked turns the lock feature on; PanierLockedOn picks the state, and when it
            // is true the overlay fondAI shows with only the unlock button.
            if (parametres.PanierLocked)
            {
                if (parametres.PanierLockedOn)
                {
                    CircleBtnLock.IsVisible = false;
                    CircleBtnUnLock.IsVisible = true;
                    fondAI.IsVisible = true;
                }
                else
                {
                    CircleBtnLock.IsVisible = true;
                    CircleBtnUnLock.IsVisible = false;
                    fondAI.IsVisible = false;
                }
            }
            else
            {
                CircleBtnLock.IsVisible = false;
                CircleBtnUnLock.IsVisible = false;
                fondAI.IsVisible = false;
            }

            // The swipe hint runs at most once per app session, because App.displaySwipeHelper is
            // set as it starts, so a return to the page while it runs starts no second one. It
            // runs only when there are bought items and the user has not hidden the hint.
            if (GroupedAchats.Count > 0 && App.displaySwipeHelper == false && parametres.HideSwipeHelper == false)
            {
                App.displaySwipeHelper = true;
                // Each pass shows the edit hint for 2 seconds, then the delete hint for 2 seconds;
                // the loop repeats until stopHelpScreen becomes true. The checks run after each
                // step, and the awaits keep the UI responsive between them.
                while (stopHelpScreen == false)
                {
                    swipeHelpEdit.IsVisible = true;
                    deleteHelpScreenText.IsVisible = true;
                    btnDeleteHelpScreen.IsVisible = true;
                    if (stopHelpScreen)
                    {
                        swipeHelpDelete.IsVisible = false;
                        deleteHelpScreenText.IsVisible = false;
                        deleteHelpScreenText2.IsVisible = false;
                        btnDeleteHelpScreen.IsVisible = false;
                        break;
                    }

                    await Task.Delay(2000);

                    swipeHelpEdit.IsVisible = false;
                    swipeHelpDelete.IsVisible = true;
                    deleteHelpScreenText2.IsVisible = true;
                    if (stopHelpScreen)
                    {
                        swipeHelpDelete.IsVisible = false;
                        deleteHelpScreenText.IsVisible = false;
                        deleteHelpScreenText2.IsVisible = false;
                        btnDeleteHelpScreen.IsVisible = false;
                        break;
                    }

                    await Task.Delay(2000);

                    swipeHelpDelete.IsVisible = false;
                    deleteHelpScreenText.IsVisible = false;
                    deleteHelpScreenText2.IsVisible = false;
                    btnDeleteHelpScreen.IsVisible = false;

                }
            }

            //-------------
            //Wallpaper --
            //-------------
            imagename = parametres.WallpaperName;
            // The wallpaper name picks matching hint images; any other name, null included, takes
            // the default branch.
            switch (imagename)
            {
                case "wallpapers_2.png":
                    ImgListEmpty.Source = "Avertissement_7.png";
                    ImgCartFull.Source = "Avertissement_6.png";
                    break;
                case "wallpapers_3.png":
                    ImgListEmpty.Source = "Avertissement_7BL.png";
                    ImgCartFull.Source = "Avertissement_6BL.png";
                    break;
                case "wallpapers_4.png":
                    ImgListEmpty.Source = "Avertissement_7BR.png";
                    ImgCartFull.Source = "Avertissement_6BR.png";
                    break;
                case "wallpapers_6.png":
                    ImgListEmpty.Source = "Avertissement_7GR.png";
                    ImgCartFull.Source = "Avertissement_6GR.png";
                    break;
                default:
                    ImgListEmpty.Source = "Avertissement_7.png";
                    ImgCartFull.Source = "Avertissement_6.png";
                    break;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Opens ArtPanierPage bound to the ListeAchats record whose NomListe matches the current
        /// list; the binding context is null if none matches.
        /// </summary>
        private async void FabBtnAdd_clicked(Object sender, EventArgs e)
        {
            // chercher la Liste d'achats pour l'utilisateur
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            var query3 = from x in DB_ListeAchatsList where x.NomListe == App.currentListeAchat select x;
            ListeAchats selectedlisteachats = query3.FirstOrDefault();
            var artpanierpage = new ArtPanierPage();
            artpanierpage.BindingContext = selectedlisteachats;
            await Navigation.PushAsync(artpanierpage);
        }

        /// <summary>
        /// Leaves the lock state: the overlay hides, the lock button shows again, and
        /// PanierLockedOn is saved as false.
        /// </summary>
        private async void CircleBtnUnLock_clicked(object sender, EventArgs e)
        {
            fondAI.IsVisible = false;
            CircleBtnLock.IsVisible = true;
            CircleBtnUnLock.IsVisible = false;
            parametres.PanierLockedOn = false;
            await App.Database.SaveParametreAsync(parametres);
        }

        /// <summary>
        /// Enters the lock state: the overlay covers the list, only the unlock button shows, and
        /// PanierLockedOn is saved as true.
        /// </summary>
        private async void CircleBtnLock_clicked(object sender, EventArgs e)
        {
            fondAI.IsVisible = true;
            CircleBtnLock.IsVisible = false;
            CircleBtnUnLock.IsVisible = true;
            parametres.PanierLockedOn = true;
            await App.Database.SaveParametreAsync(parametres);
        }

        /// <summary>
        /// Asks for confirmation only when EmptyCartConfirm is set; otherwise bl stays true and the
        /// cart empties at once.
        /// </summary>
        private async void menuEmptyAll_Clicked(object sender, EventArgs e)
        {
            var bl = true;
            if (parametres.EmptyCartConfirm)
            {
                bl = await DisplayAlert(AppResources.Attention, AppResources.Panier_achatsPage_SL06, AppResources.Oui, AppResources.Non);
            }
            if (bl)
            {
                // The empty-list hint is shown before the code checks whether the list has
                // anything to remove.
                if (parametres.HelpScreensEnabled)
                {
                    ImgListEmpty.IsVisible = true;
                    AdvertListEmpty1.IsVisible = true;
                    AdvertListEmpty2.IsVisible = true;
                    ImgCartFull.IsVisible = false;
                    AdvertCartFull.IsVisible = false;
                }
                ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();
                DB_ArtPanierList = dbartpanier.GetAllArtPanier();
                // Only ArtPanier entries that have a Panier row of the same name in DB_PanierList
                // are reset to unchecked, quantity 0 and quantity hidden, then saved.
                // DB_PanierList holds the rows read at the last appearance.
                var q = from x in DB_ArtPanierList where x.NomListe == App.currentListeAchat select x;
                if (q.Any())
                {
                    foreach (ArtPanier item in q)
                    {
                        var s = from x in DB_PanierList where x.NomListe == App.currentListeAchat && x.Name == item.Name select x;
                        if (s.Any())
                        {
                            item.IsChk = false;
                            item.QteArt = 0;
                            item.QteVisible = false;
                            await App.Database.SaveArtPanierAsync(item);
                        }
                    }
                    // The rows are read again, and every Panier row of the current list is
                    // deleted, "In" and "Out" alike.
                    ReadAllPanierList dbpanier = new ReadAllPanierList();
                    DB_PanierList = dbpanier.GetAllPanier();
                    var r = from x in DB_PanierList where x.NomListe == App.currentListeAchat select x;
                    foreach (var item in r)
                    {
                        await App.Database.DeletePanierAsync(item);
                    }
                    // GroupedAchats is assigned in OnAppearing and is checked for null before it
                    // is cleared; clearing the bound collection empties the displayed list.
                    if (GroupedAchats != null)
                    {
                        GroupedAchats.Clear();
                    }
                    total_Achats = 0;
                    totaltxt.IsVisible = false;
                    totalAchats.IsVisible = false;
                    devisetxt.IsVisible = false;
                    PanierListView.ItemsSource = GroupedAchats;
                }
                else
                {
                    // When the current list has no ArtPanier entries, only a notice is shown and
                    // nothing is deleted.
                    await DisplayAlert(AppResources.Attention, AppResources.Panier_achatsPage_SL07, "OK");
                }
            }
        }
    }
}
