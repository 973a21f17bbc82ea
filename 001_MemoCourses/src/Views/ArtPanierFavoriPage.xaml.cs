/*
 * Shows the favourite items of the current shopping list as Achat rows in a ListView, either
 * grouped by category or sorted by name, and lets the user filter by category, search by name and
 * tick an item to put it in the basket. Every rebuild starts in GetAllAchat, which copies the
 * active favourite ArtPanier records of App.currentListeAchat into the shared DB_AchatsList and
 * attaches each one's image from Article. OnAppearing, the search bar, the category picker and the
 * two sort menus each take a subset of DB_AchatsList and bind it. They use the first Parametre
 * row's SortCatFav ("T" means grouped, anything else alphabetical) and its Language. Static App
 * members such as AchatFavCatFilter, AchatSearched and AchatMem carry the filter and a pending
 * search between visits, and ticking a checkbox saves ArtPanier and Panier records before
 * rerunning OnAppearing.
 */
using MemoCourses.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Xamarin.Forms.Xaml;
using MemoCourses.Models;
using System.Threading.Tasks;
using Button = Xamarin.Forms.Button;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Enums;
using Plugin.InputKit.Shared.Controls;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArtPanierFavoriPage : ContentPage
    {
        public string[] pickerListCat;
        /// <summary>
        /// Cache of every ArtPanier record, loaded in the constructor and reloaded in each
        /// OnAppearing; GetAllAchat reads it, and the checkbox handler edits its objects in place
        /// before saving them.
        /// </summary>
        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();
        /// <summary>
        /// Deferred query: nothing is read when it is assigned. Each enumeration filters the
        /// collection held by DB_ArtPanierList when the constructor ran and reads
        /// App.currentListeAchat at that moment, so later reloads of DB_ArtPanierList do not reach
        /// it.
        /// </summary>
        public IEnumerable<ArtPanier> DB_FavPanierList;
        /// <summary>
        /// Search results, cleared and rebuilt on each search: for every matching name it holds the
        /// first Achat of DB_AchatsList with that name.
        /// </summary>
        ObservableCollection<Achat> DB_AchatListFiltered = new ObservableCollection<Achat>();
        ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();
        /// <summary>
        /// Names of the rows in the current category, or of all rows, matched case-insensitively
        /// against the search text.
        /// </summary>
        List<string> achatList = new List<string>();
        /// <summary>
        /// Search to replay when the page appears; taken from App.AchatMem when App.AchatSearched
        /// is set, and set back to null once it has been used.
        /// </summary>
        Achat achatSearched = new Achat();
        ObservableCollection<Article> DB_ArticleList = new ObservableCollection<Article>();
        ReadAllArticleList dbarticle = new ReadAllArticleList();
        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();
        ObservableCollection<Categotri> DB_CategotriList = new ObservableCollection<Categotri>();
        /// <summary>
        /// Active categories of the current list in the picker's order: by OrdreCat when SortCatFav
        /// is "T", otherwise by NomCat.
        /// </summary>
        public List<Categotri> DB_CategotriList_Sorted = new List<Categotri>();
        /// <summary>
        /// When all categories are shown this is assigned the DB_AchatsList instance itself, not a
        /// copy.
        /// </summary>
        ObservableCollection<Achat> DB_AchatsListCat = new ObservableCollection<Achat>();
        /// <summary>
        /// Display source for the page. GetAllAchat clears and refills this one instance and never
        /// replaces it, so an alias such as DB_AchatsListCat sees the new content.
        /// </summary>
        public ObservableCollection<Achat> DB_AchatsList = new ObservableCollection<Achat>();
        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ReadAllPanierList dbpanier = new ReadAllPanierList();
        ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        ReadAllParametreList dbparametre = new ReadAllParametreList();
        /// <summary>
        /// First Parametre row, set in OnAppearing when the table has at least one row; Language
        /// and HelpScreensEnabled are read from it.
        /// </summary>
        Parametre parametres;
        /// <summary>
        /// Font size copied into every Achat row and every new Panier; OnAppearing sets it before
        /// it calls GetAllAchat, so the rows built there carry the current value.
        /// </summary>
        private double nametextsize;
        /// <summary>
        /// Built again from scratch each time the grouped view is shown; ArrangeItems receives a
        /// CatSorter and NomCat as the group key.
        /// </summary>
        ObservableGroupingCollection<string, Achat> _groupingCollectionNomCat;
        /// <summary>
        /// Groups bound to ArtPanierListView in category mode; OnAppearing also checks them to
        /// decide whether the empty-favourites help is shown.
        /// </summary>
        public ObservableCollection<Grouping<string, Achat>> GroupedAchats;
        private string imagename;

        /// <summary>
        /// Loads articles and ArtPanier records once, so both lists exist before the first
        /// OnAppearing; the list view itself is filled only in OnAppearing.
        /// </summary>
        public ArtPanierFavoriPage()
        {
            InitializeComponent();
            DB_ArticleList = dbarticle.GetAllArticle();
            DB_ArtPanierList = dbartpanier.GetAllArtPanier();
            DB_FavPanierList = DB_ArtPanierList.Where(x => x.IsFav == true && x.NomListe == App.currentListeAchat);
        }

        /// <summary>
        /// Récupérer la liste des Achats dans la collection DB_ArtPanierList pour la filtrer (inding avec AchatList)
        /// Attention : les images sont stockées dans DB_ArticleList DB_ArticleList
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Records this page's name in App.contextImgDisplay before anything else is loaded.
            App.contextImgDisplay = "ArtPanierFavoriPage";

            // If the first read of the parameters throws, the page waits two seconds and reads
            // once more; an exception from the second read is not caught and leaves this async
            // void method.
            try
            {
                DB_ParametreList = dbparametre.GetAllParametre();
            }
            catch
            {
                await Task.Delay(2000);
                DB_ParametreList = dbparametre.GetAllParametre();
            }
            
            if (DB_ParametreList.Count() != 0)
                parametres = DB_ParametreList[0];

            // An empty filter means no category has been chosen yet. It becomes the all label of
            // the configured language: Tout for FR, Tutto for IT and All for anything else.
            if (App.AchatFavCatFilter == "")
            {
                switch (parametres.Language)
                {
                    case "FR": App.AchatFavCatFilter = "Tout"; break;
                    case "IT": App.AchatFavCatFilter = "Tutto"; break;
                    default: App.AchatFavCatFilter = "All"; break;
                }
            }
            // Reads the first row directly, which is the same row as parametres; the value must be
            // set before GetAllAchat builds the rows.
            nametextsize = Convert.ToDouble((DB_ParametreList)[0].NameTextSize);
            imagename = parametres.WallpaperName;
            // The search bar takes the checkbox colour held in App.colorChkBox as a hex string.
            artPanierSearchBar.BackgroundColor = Color.FromHex(App.colorChkBox);

            // Both tables are reloaded so that changes saved on other pages, or by the checkbox
            // handler, show up here.
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            DB_ArtPanierList = dbartpanier.GetAllArtPanier();
            // Fills DB_AchatsList before the name list and the view are built from it.
            GetAllAchat();
            // If the list is null, the view binds the ArtPanier records from
            // App.Database.GetArtPanierAsync instead of Achat rows.
            if (DB_AchatsList == null)
                ArtPanierListView.ItemsSource = await App.Database.GetArtPanierAsync();
            else
            {
                // A search left pending by an earlier visit is taken only once: the App flags and
                // the search text are cleared next so it is not replayed on the following
                // appearance.
                if (App.AchatSearched)
                    achatSearched = App.AchatMem;
                else
                    achatSearched = null;
                achatList.Clear();
                App.AchatSearched = false;
                App.AchatMem = null;
                // When the text actually changes, assigning it raises TextChanged, so
                // artPanierSearchBar_TextChanged also runs at this point.
                artPanierSearchBar.Text = null;

                // With a category filter, names come from the items of that category.
                if (App.AchatFavCatFilter != "Tout" && App.AchatFavCatFilter != "Tutto"  && App.AchatFavCatFilter != "All")
                {
                    foreach (var i in DB_AchatsList.Where(x => x.NomCat == App.AchatFavCatFilter))
                        achatList.Add(i.Name);
                }
                else
                {
                    foreach (var i in DB_AchatsList)
                        achatList.Add(i.Name);
                }

                if (DB_ArtPanierList == null)
                    ArtPanierListView.ItemsSource = await App.Database.GetArtPanierAsync();
                else
                {
                    if (achatSearched == null)
                    {
                        // Chooses the picker title and the rows to show from the stored category
                        // filter.
                        if (App.AchatFavCatFilter != null)
                        {
                            var selectedItem = App.AchatFavCatFilter;

                            // Only Tout and Tutto go to the language switch; All and category
                            // names become the title unchanged. Example: a stored Tout with
                            // Language IT gives selectedItem Tutto, the title shows Tutto and the
                            // all-categories branch below is taken.
                            if (selectedItem != "Tout" && selectedItem != "Tutto")
                            {
                                pickerCat.Title = selectedItem;
                                pickerCat.TextColor = Xamarin.Forms.Color.Black;
                            }
                            else
                            {
                                switch (parametres.Language)
                                {
                                    case "FR": selectedItem = "Tout"; break;
                                    case "IT": selectedItem = "Tutto"; break;
                                    default: selectedItem = "All"; break;
                                }
                                pickerCat.Title = selectedItem;
                                pickerCat.TextColor = Xamarin.Forms.Color.Black;
                            }

                            // Refills DB_AchatsList once more; the rows bound below come from this
                            // fill.
                            GetAllAchat();

                            if ((selectedItem == "Tout") | (selectedItem == "Tutto") | (selectedItem == "All"))
                            {
                                // Shows every favourite: as groups keyed by NomCat when SortCatFav
                                // is "T", otherwise as a flat list ordered by Name.
                                DB_AchatsListCat = DB_AchatsList;

                                if (DB_ParametreList[0].SortCatFav == "T")
                                {
                                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Achat>(DB_AchatsListCat);
                                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), c => c.NomCat);
                                    GroupedAchats = _groupingCollectionNomCat.Items;
                                    ArtPanierListView.IsGroupingEnabled = true;
                                    ArtPanierListView.ItemsSource = GroupedAchats;
                                }
                                else
                                {
                                    ArtPanierListView.IsGroupingEnabled = false;
                                    ArtPanierListView.ItemsSource = (DB_AchatsList.OrderBy(i => i.Name)).ToList();
                                }
                            }
                            else
                            {
                                App.AchatFavCatFilter = selectedItem;
                                // Keeps only the rows whose NomCat equals the stored filter; a
                                // category with no favourites gives an empty list.
                                var List10 = new ObservableCollection<Achat>();

                                foreach (var i in DB_AchatsList.Where(x => (x.NomCat == App.AchatFavCatFilter)))
                                    List10.Add(i);

                                if (DB_ParametreList[0].SortCatFav == "T")
                                {
                                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Achat>(List10);
                                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), c => c.NomCat);
                                    GroupedAchats = _groupingCollectionNomCat.Items;
                                    ArtPanierListView.IsGroupingEnabled = true;
                                    ArtPanierListView.ItemsSource = GroupedAchats;
                                }
                                else
                                {
                                    ArtPanierListView.IsGroupingEnabled = false;
                                    ArtPanierListView.ItemsSource = (List10.OrderBy(i => i.Name)).ToList();
                                }
                            }
                        }
                        else
                        {
                            // Reached only when the stored filter is null: the title gets that
                            // null and every row is listed by Name.
                            pickerCat.Title = App.AchatFavCatFilter;
                            pickerCat.TextColor = Xamarin.Forms.Color.Black;
                            ArtPanierListView.ItemsSource = (DB_AchatsList.OrderBy(i => i.Name)).ToList();
                        }
                    }
                    else
                    {
                        // Résultat du filtre avec LINQ (multi recherche non prise en charge)
                        artPanierSearchBar.Text = achatSearched.Name;
                        // Sets the flag again after the reset above, because the view is now
                        // showing search results.
                        App.AchatSearched = true;
                        DB_AchatListFiltered.Clear();

                        // Case-insensitive substring match on names, then the first Achat with
                        // each matching name. Example: searching "lait" among Lait, Laitue and
                        // Pain keeps Lait and Laitue.
                        foreach (var item in achatList.Where(x => x.ToLower().Contains(achatSearched.Name.ToLower())))
                        {
                            var DBachat = DB_AchatsList.Where(x => x.Name == item).FirstOrDefault();
                            DB_AchatListFiltered.Add(DBachat);
                        }
                        
                        // A replayed search is always shown flat and ordered by Name, whatever
                        // SortCatFav says.
                        ArtPanierListView.IsGroupingEnabled = false;
                        if (DB_AchatListFiltered != null)
                            ArtPanierListView.ItemsSource = (DB_AchatListFiltered.OrderBy(i => i.Name)).ToList();
                        else
                            ArtPanierListView.ItemsSource = (DB_AchatsList.OrderBy(i => i.Name)).ToList();

                        // Cleared so the same search is not reused again by this page instance.
                        achatSearched = null;
                    }
                }

                // Remplissage du pickerCat avec les Categotri
                var read = new ReadAllCategotriList();
                DB_CategotriList = read.GetAllCategotri();
                var allCat = DB_CategotriList.Where(x => x.NomListe == App.currentListeAchat
                                                        & x.IsActive == true);

                // The picker follows the same order as the list: category order when grouped,
                // names otherwise.
                if (DB_ParametreList[0].SortCatFav == "T")
                    DB_CategotriList_Sorted = allCat.OrderBy(i => i.OrdreCat).ToList();
                else
                    DB_CategotriList_Sorted = allCat.OrderBy(i => i.NomCat).ToList();

                // The language's all label always comes first, so the picker's first entry means
                // all categories.
                List<string> cats = new List<string>();
                switch (parametres.Language)
                {
                    case "FR": cats.Add("Tout"); break;
                    case "IT": cats.Add("Tutto"); break;
                    default: cats.Add("All"); break;
                }

                foreach (var i in DB_CategotriList_Sorted)
                {
                    var name = i.NomCat;
                    cats.Add(name);
                }
                var pickerListCat = cats.ToArray();
                pickerCat.ItemsSource = pickerListCat;

                // AlertMessage in case no Achats or empty FavPanier; hidden again once there are
                // favourites.
                    if (parametres.HelpScreensEnabled && (GroupedAchats == null || GroupedAchats.Count == 0) && DB_AchatsList.Count == 0)
                    {
                        ImgCartFull.IsVisible = true;
                        TextFavEmptyL1.IsVisible = true;
                        TextFavEmptyL2.IsVisible = true;
                        labelPickerCat.IsVisible = false;
                        pickerCat.IsVisible = false;
                        artPanierSearchBar.IsVisible = false;
                    }
                    else
                    {
                        ImgCartFull.IsVisible = false;
                        TextFavEmptyL1.IsVisible = false;
                        TextFavEmptyL2.IsVisible = false;
                        labelPickerCat.IsVisible = true;
                        pickerCat.IsVisible = true;
                        artPanierSearchBar.IsVisible = true;
                    }
            }
        }

        /// <summary>
        /// Remplissage automatique de l'ArtPanier et AddPanier depuis le clic sur le CheckBox
        /// </summary>
        async void chkBoxArt_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            // Reloads the basket so the lookups below see records saved since the page last
            // appeared.
            DB_PanierList = dbpanier.GetAllPanier();
            // The sender is the row's CheckBox, and its BindingContext is the Achat copy built by
            // GetAllAchat, not a database record.
            CheckBox Chk = (CheckBox)sender;
            var achat = Chk.BindingContext as Achat;

            if (achat != null)
            {
                // Finds the stored ArtPanier by name and list; this record, not the Achat copy, is
                // the one that gets saved.
                var DBartpanier = DB_ArtPanierList.Where(x => x.Name == achat.Name
                                                         & x.NomListe == achat.NomListe).FirstOrDefault();

                // Ajout ou soustraction de la quantité de l'article dans l'ArtPanier
                if (DBartpanier != null)
                {
                    // Ticking sets quantity 1 and shows it; unticking sets 0 and hides it, on both
                    // the Achat row and the ArtPanier record.
                    if (achat.IsChk)
                    {
                        DBartpanier.IsChk = true;
                        achat.QteArt = 1;
                        DBartpanier.QteArt = 1;
                        DBartpanier.QteVisible = true;
                    }
                    else
                    {
                        DBartpanier.IsChk = false;
                        achat.QteArt = 0;
                        DBartpanier.QteArt = 0;
                        DBartpanier.QteVisible = false;
                    }
                    // The total is shown only for a nonzero price: a price of 2.5 shows it, a
                    // price of 0 hides it.
                    if (achat.Prix != 0)
                        achat.TotalVisible = true;
                    else
                        achat.TotalVisible = false;
                    DBartpanier.TotalVisible = achat.TotalVisible;

                    // The record takes the current checkbox colour, which a new basket record
                    // below copies.
                    DBartpanier.ColorChkBox = App.colorChkBox;
                }
                await App.Database.SaveArtPanierAsync(DBartpanier);

                // Ajout ou soustraction des articles dans le Panier
                if (DBartpanier.IsChk == true)
                {
                    var DBpanier = DB_PanierList.Where(x => x.Name == achat.Name
                                                       & x.NomListe == achat.NomListe).FirstOrDefault();

                    if (DBpanier == null)
                    {
                        // A new basket record starts with InOut "Out" and TotalArt = QteArt ×
                        // Prix; for example, quantity 1 at price 2.5 gives 2.5.
                        var panier = new Panier
                        {
                            NomListe = achat.NomListe,
                            Name = achat.Name,
                            NomCat = achat.NomCat,
                            OrdreCat = achat.OrdreCat,
                            UniteMesure = achat.UniteMesure,
                            Note = achat.Note,
                            QteArt = achat.QteArt,
                            Prix = achat.Prix,
                            TotalArt = achat.QteArt * achat.Prix,
                            TotalVisible = achat.TotalVisible,
                            InOut = "Out",
                            NameFontSize = nametextsize,
                            ColorChkBox = DBartpanier.ColorChkBox
                        };
                        // If saving fails, an identical record is built and saved once more; a
                        // second failure is not caught.
                        try
                        {
                            await App.Database.SavePanierAsync(panier);
                        }
                        catch
                        {
                            var panier1 = new Panier
                            {
                                NomListe = achat.NomListe,
                                Name = achat.Name,
                                NomCat = achat.NomCat,
                                OrdreCat = achat.OrdreCat,
                                UniteMesure = achat.UniteMesure,
                                Note = achat.Note,
                                QteArt = achat.QteArt,
                                Prix = achat.Prix,
                                TotalArt = achat.QteArt * achat.Prix,
                                TotalVisible = achat.TotalVisible,
                                InOut = "Out",
                                NameFontSize = nametextsize,
                                ColorChkBox = DBartpanier.ColorChkBox
                            };
                            await App.Database.SavePanierAsync(panier1);
                        }
                    }
                    else
                    {
                        // An existing basket record is reset instead of duplicated: unchecked,
                        // InOut "Out", quantity 1, and because achat.QteArt was set to 1 above,
                        // TotalArt equals the price.
                        DBpanier.IsChk = false;
                        DBpanier.InOut = "Out";
                        DBpanier.QteArt = 1;
                        DBpanier.Prix = achat.Prix;
                        DBpanier.TotalArt = achat.QteArt * achat.Prix;
                        DBpanier.TotalVisible = achat.TotalVisible;

                        await App.Database.SavePanierAsync(DBpanier);
                    }
                    // Calls OnAppearing directly, without awaiting it, to reload every table and
                    // rebuild the list and picker from the saved state.
                    OnAppearing();
                }
                else
                {
                    var DBpanier = DB_PanierList.Where(x => x.Name == achat.Name
                                                        & x.NomListe == achat.NomListe).FirstOrDefault();
                    // The basket record for this name and list is deleted when one exists.
                    if (DBpanier != null)
                        await App.Database.DeletePanierAsync(DBpanier);

                    // Reset des champs dans ArtPanier
                    var DBartpanier1 = DB_ArtPanierList.Where(x => x.NomListe == achat.NomListe
                                                            & x.Name == achat.Name
                                                            ).FirstOrDefault();
                    if (DBartpanier1 != null)
                    {
                        DBartpanier1.QteArt = 0;
                        DBartpanier1.QteVisible = false;
                        DBartpanier1.TotalVisible = false;
                        await App.Database.SaveArtPanierAsync(DBartpanier1);

                        // The view is rebuilt only when an ArtPanier record was found.
                        OnAppearing();
                    }
                }
            }
        }

        /// <summary>
        /// Filtre des articles par saisie dans la barre de recherche
        /// Le binding biDirectionnel de la liste des achats avec AchatAsync n'est pas utilisé ici, la barre de
        ///  recherche est utilisée à l'aide de LINQ dans la liste "achatList" qui est rechargée à chaque OnAppearing()
        /// </summary>
        void artPanierSearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Non-empty text filters by name within the current category and returns; empty or
            // null text brings back the category view without a search.
            if (artPanierSearchBar.Text != "" && artPanierSearchBar.Text != null)
            {
                // Marks the search as active in App.AchatSearched.
                App.AchatSearched = true;
                DB_AchatListFiltered.Clear();
                achatList.Clear();
                // Refills DB_AchatsList from DB_ArtPanierList as last loaded by OnAppearing before
                // names are matched.
                GetAllAchat();
                var List10 = new ObservableCollection<Achat>();

                // The category filter limits which names can match; any of the three all labels
                // means no limit.
                if (App.AchatFavCatFilter != "Tout" && App.AchatFavCatFilter != "Tutto" && App.AchatFavCatFilter != "All")
                {
                    foreach (var i in DB_AchatsList.Where(x => (x.NomCat == App.AchatFavCatFilter)))
                        List10.Add(i);
                }
                else
                {
                    foreach (var i in DB_AchatsList)
                        List10.Add(i);
                }

                foreach (var i in List10)
                {
                    achatList.Add(i.Name);
                }

                // Both sides are lowered before comparing, so "LAIT" and "lait" match the same
                // names; each match adds the first Achat with exactly that name.
                foreach (var item in achatList.Where(x => x.ToLower().Contains(artPanierSearchBar.Text.ToLower())))
                {
                    var DBachat = DB_AchatsList.Where(x => x.Name == item).FirstOrDefault();
                    DB_AchatListFiltered.Add(DBachat);
                }

                if (DB_AchatListFiltered != null)
                {
                    // Results follow SortCatFav: grouped by category when it is "T", otherwise a
                    // flat list by Name.
                    if (DB_ParametreList[0].SortCatFav == "T")
                    {
                        _groupingCollectionNomCat = new ObservableGroupingCollection<string, Achat>(DB_AchatListFiltered);
                        _groupingCollectionNomCat.ArrangeItems(new CatSorter(), c => c.NomCat);
                        GroupedAchats = _groupingCollectionNomCat.Items;
                        ArtPanierListView.IsGroupingEnabled = true;
                        ArtPanierListView.ItemsSource = GroupedAchats;
                    }
                    else
                    {
                        ArtPanierListView.ItemsSource = (DB_AchatListFiltered.OrderBy(i => i.Name)).ToList();
                    }
                }
                else
                {
                    if (DB_ParametreList[0].SortCatFav == "T")
                    {
                        _groupingCollectionNomCat = new ObservableGroupingCollection<string, Achat>(List10);
                        _groupingCollectionNomCat.ArrangeItems(new CatSorter(), c => c.NomCat);
                        GroupedAchats = _groupingCollectionNomCat.Items;
                        ArtPanierListView.IsGroupingEnabled = true;
                        ArtPanierListView.ItemsSource = GroupedAchats;
                    }
                    else
                    {
                        ArtPanierListView.ItemsSource = (List10.OrderBy(i => i.Name)).ToList();
                    }
                }

                // Returns so that the category view below does not replace the search results.
                return;
            }
            else
            {
                // Cleared text ends the search: the flag is reset and DB_AchatsList is refilled
                // before the full view is rebuilt below.
                App.AchatSearched = false;
                achatList.Clear();
                GetAllAchat();
            }

            // Same choice as in the picker handler: every row for an all label, otherwise only the
            // stored category's rows, grouped or by name as SortCatFav says.
            if ((App.AchatFavCatFilter == "Tout") | (App.AchatFavCatFilter == "Tutto") | (App.AchatFavCatFilter == "All"))
            {
                DB_AchatsListCat = DB_AchatsList;

                if (DB_ParametreList[0].SortCatFav == "T")
                {
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Achat>(DB_AchatsListCat);
                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), c => c.NomCat);
                    GroupedAchats = _groupingCollectionNomCat.Items;
                    ArtPanierListView.IsGroupingEnabled = true;
                    ArtPanierListView.ItemsSource = GroupedAchats;
                }
                else
                {
                    ArtPanierListView.IsGroupingEnabled = false;
                    ArtPanierListView.ItemsSource = (DB_AchatsList.OrderBy(i => i.Name)).ToList();
                }
            }
            else
            {
                var List10 = new ObservableCollection<Achat>();

                foreach (var i in DB_AchatsList.Where(x => (x.NomCat == App.AchatFavCatFilter)))
                    List10.Add(i);

                if (DB_ParametreList[0].SortCatFav == "T")
                {
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Achat>(List10);
                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), c => c.NomCat);
                    GroupedAchats = _groupingCollectionNomCat.Items;
                    ArtPanierListView.IsGroupingEnabled = true;
                    ArtPanierListView.ItemsSource = GroupedAchats;
                }
                else
                {
                    ArtPanierListView.ItemsSource = (List10.OrderBy(i => i.Name)).ToList();
                }
            }
        }

        /// <summary>
        /// Picker for Achat Category Favorites
        /// </summary>
        void pickerCat_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            // The search is cleared first so the chosen category shows all its rows. If the text
            // was not empty, this raises TextChanged, which rebuilds once with the old filter
            // before this handler rebuilds with the new one.
            artPanierSearchBar.Text = null;

            var selectedItem = (string)pickerCat.SelectedItem;

            // SelectedItem is null when no entry is chosen; the title then falls back to the
            // stored filter and the filter is left as it was.
            if (pickerCat.SelectedItem != null)
            {
                pickerCat.Title = selectedItem;
                pickerCat.TextColor = Xamarin.Forms.Color.Black;
                App.AchatFavCatFilter = selectedItem;
                // The same choice is stored in both App.AchatFavCatFilter and App.AchatCatFilter.
                App.AchatCatFilter = selectedItem;
            }
            else
            {
                pickerCat.Title = App.AchatFavCatFilter;
                pickerCat.TextColor = Xamarin.Forms.Color.Black;
            }

            // Refills DB_AchatsList so the rebuilt view uses the current rows.
            GetAllAchat();

            if ((App.AchatFavCatFilter == "Tout") | (App.AchatFavCatFilter == "Tutto") | (App.AchatFavCatFilter == "All"))
            {
                DB_AchatsListCat = DB_AchatsList;

                if (DB_ParametreList[0].SortCatFav == "T")
                {
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Achat>(DB_AchatsListCat);
                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), c => c.NomCat);
                    GroupedAchats = _groupingCollectionNomCat.Items;
                    ArtPanierListView.IsGroupingEnabled = true;
                    ArtPanierListView.ItemsSource = GroupedAchats;
                }
                else
                {
                    ArtPanierListView.IsGroupingEnabled = false;
                    ArtPanierListView.ItemsSource = (DB_AchatsList.OrderBy(i => i.Name)).ToList();
                }
            }
            else
            {
                var List10 = new ObservableCollection<Achat>();

                foreach (var i in DB_AchatsList.Where(x => (x.NomCat == App.AchatFavCatFilter)))
                    List10.Add(i);

                if (DB_ParametreList[0].SortCatFav == "T")
                {
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Achat>(List10);
                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), c => c.NomCat);
                    GroupedAchats = _groupingCollectionNomCat.Items;
                    ArtPanierListView.IsGroupingEnabled = true;
                    ArtPanierListView.ItemsSource = GroupedAchats;
                }
                else
                {
                    ArtPanierListView.ItemsSource = (List10.OrderBy(i => i.Name)).ToList();
                }
            }
        }

        /// <summary>
        /// Remplissage du champ readonly pour bindings des Achats
        /// </summary>
        private void GetAllAchat()
        {
            // Fill observable collection DB_AchatsList, final list to show in view from DB database
            DB_AchatsList.Clear();
            // Any exception ends the loop and is swallowed, leaving DB_AchatsList with only the
            // rows added so far.
            try
            {
                // Only ArtPanier records of the current list that are both active and favourite
                // become rows.
                foreach (var item in DB_ArtPanierList.Where(x => x.NomListe == App.currentListeAchat
                                                                 & x.IsActive == true & x.IsFav == true))
                {
                    var name = item.NomListe;
                    var articlename = item.Name;
                    var qte = item.QteArt;
                    var price = item.Prix;
                    var total = item.TotalArt;
                    var totalvisible = item.TotalVisible;
                    var qtevisible = item.QteVisible;
                    var note = item.Note;
                    var catname = item.NomCat;
                    var orderby = item.OrdreCat;
                    var umeasure = item.UniteMesure;
                    var isChk = item.IsChk;
                    var isFav = item.IsFav;
                    byte[] articleimage = null;
                    var chkboxcolor = item.ColorChkBox;
                    
                    // Images are held by Article, looked up by name. If the name is missing from
                    // the cached list, that list is reloaded once. If the name is still missing,
                    // the item is shown without a picture.
                    var DBarticlelistimage = DB_ArticleList.Where(x => x.Name == articlename).FirstOrDefault();
                    if (DBarticlelistimage == null)
                    {
                        DB_ArticleList = dbarticle.GetAllArticle();
                        DBarticlelistimage = DB_ArticleList.Where(x => x.Name == articlename).FirstOrDefault();
                    }
                    articleimage = DBarticlelistimage?.ImageArt;
                    
                    // Each row is a new Achat copied from the record, plus the page-wide font size
                    // and the Article image.
                    DB_AchatsList.Add(new Achat()
                    {
                        NomListe = name,
                        Name = articlename,
                        QteArt = qte,
                        Prix = price,
                        TotalArt = total,
                        TotalVisible = totalvisible,
                        QteVisible = qtevisible,
                        Note = note,
                        NomCat = catname,
                        OrdreCat = orderby,
                        UniteMesure = umeasure,
                        IsChk = isChk,
                        IsFav = isFav,
                        ImageArt = articleimage,
                        NameFontSize = nametextsize,
                        ColorChkBox = chkboxcolor
                    });
                }
            }
            catch { }
        } // Remplissage automatique de la propriété Achat pour composer la ListView

        /// <summary>
        /// Ajout rapide d'Articles dans la liste d'achats pour les rendre disponibles
        /// </summary>
        private async void btnAdd_Clicked(object sender, EventArgs e)
        {
            // Opens the article entry page; when it is closed, this page's OnAppearing runs again
            // and rebuilds the list.
            await Navigation.PushAsync(new ArticleEntry());
        }

        private async void menuSortCat_Clicked(object sender, EventArgs e)
        {
            // Stores grouped mode in the first Parametre row so that it persists and later
            // rebuilds use it.
            DB_ParametreList[0].SortCatFav = "T";
            await App.Database.SaveParametreAsync(DB_ParametreList[0]);

            // The sort shows all categories, so every item is grouped.
            _groupingCollectionNomCat = new ObservableGroupingCollection<string, Achat>(DB_AchatsList);
            _groupingCollectionNomCat.ArrangeItems(new CatSorter(), c => c.NomCat);
            GroupedAchats = _groupingCollectionNomCat.Items;
            ArtPanierListView.IsGroupingEnabled = true;
            artPanierSearchBar.Text = "";
            switch (parametres.Language)
            {
                case "FR": pickerCat.Title = "Tout"; break;
                case "IT": pickerCat.Title = "Tutto"; break;
                default: pickerCat.Title = "All"; break;
            }
            // The stored filter becomes the all label just shown as the title, so later rebuilds
            // keep showing every category.
            App.AchatFavCatFilter = pickerCat.Title;

            ArtPanierListView.ItemsSource = GroupedAchats;

            // Remplissage du pickerCat avec les Categotri
            var read = new ReadAllCategotriList();
            DB_CategotriList = read.GetAllCategotri();
            var allCat = DB_CategotriList.Where(x => x.NomListe == App.currentListeAchat
                                                    & x.IsActive == true);

            // Picker categories follow OrdreCat to match the grouped list.
            DB_CategotriList_Sorted = allCat.OrderBy(i => i.OrdreCat).ToList();

            List<string> cats = new List<string>();
            switch (parametres.Language)
            {
                case "FR": cats.Add("Tout"); break;
                case "IT": cats.Add("Tutto"); break;
                default: cats.Add("All"); break;
            }

            foreach (var i in DB_CategotriList_Sorted)
            {
                var name = i.NomCat;
                cats.Add(name);
            }
            var pickerListCat = cats.ToArray();
            pickerCat.ItemsSource = pickerListCat;
        }

        private async void menuSortAlpha_Clicked(object sender, EventArgs e)
        {
            // Stores alphabetical mode; any value other than "T" means a flat list by name.
            DB_ParametreList[0].SortCatFav = "F";
            await App.Database.SaveParametreAsync(DB_ParametreList[0]);

            // Grouping is switched off before the flat list is bound.
            ArtPanierListView.IsGroupingEnabled = false;
            artPanierSearchBar.Text = "";
            switch (parametres.Language)
            {
                case "FR": pickerCat.Title = "Tout"; break;
                case "IT": pickerCat.Title = "Tutto"; break;
                default: pickerCat.Title = "All"; break;
            }
            App.AchatFavCatFilter = pickerCat.Title;
            // Shows every row ordered by Name, whatever category was selected before.
            ArtPanierListView.ItemsSource = (DB_AchatsList.OrderBy(i => i.Name)).ToList();
            
            // Remplissage du pickerCat avec les Categotri
            var read = new ReadAllCategotriList();
            DB_CategotriList = read.GetAllCategotri();
            var allCat = DB_CategotriList.Where(x => x.NomListe == App.currentListeAchat
                                                    & x.IsActive == true);

            // Picker categories are sorted by name to match the flat list.
            DB_CategotriList_Sorted = allCat.OrderBy(i => i.NomCat).ToList();
            
            List<string> cats = new List<string>();
            switch (parametres.Language)
            {
                case "FR": cats.Add("Tout"); break;
                case "IT": cats.Add("Tutto"); break;
                default: cats.Add("All"); break;
            }

            foreach (var i in DB_CategotriList_Sorted)
            {
                var name = i.NomCat;
                cats.Add(name);
            }
            var pickerListCat = cats.ToArray();
            pickerCat.ItemsSource = pickerListCat;
        }

        private async void menuModifFavoris_Clicked(object sender, EventArgs e)
        {
            // Opens the favourites editor for the current list; its BindingContext is the first
            // ListeAchats with that name, or null when none matches.
            var DBListeAchats = DB_ListeAchatsList.Where(x => x.NomListe == App.currentListeAchat).FirstOrDefault();
            await Navigation.PushAsync(new FavoriListPage { BindingContext = DBListeAchats });
        }

        async void OnEditSwipeItem_Invoked(System.Object sender, System.EventArgs e)
        {
            // The swipe item's CommandParameter carries the row's Achat, which becomes the entry
            // page's BindingContext.
            var achat = (Achat)((SwipeItem)sender).CommandParameter;
            await Navigation.PushAsync(new PanierEntry { BindingContext = achat });
        }

        async void btnImgProduct_Clicked(System.Object sender, System.EventArgs e)
        {
            ImageButton imgBtn = sender as ImageButton;
            if (imgBtn != null)
            {
                var imgData = imgBtn.BindingContext as Achat;
                // When the button's BindingContext is not an Achat, the popup receives the list's
                // selected item instead.
                await Navigation.PushPopupAsync(new PopupProductPage { BindingContext = imgData ?? ArtPanierListView.SelectedItem });
            }
        }
    }
}
