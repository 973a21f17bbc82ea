/*
 * Shows the Achat rows of the current shopping list (App.currentListeAchat), rebuilt from stored
 * ArtPanier records, and lets the user tick them into the Panier table, search them by name,
 * filter them by category and switch between category grouping and alphabetical order. OnAppearing
 * is the central refresh: it reads Parametre, ListeAchats and ArtPanier, rebuilds DB_AchatsList
 * through GetAllAchat, picks the ItemsSource and refills the category picker, and the checkbox
 * handler calls it again after each save. The search and picker handlers rebuild DB_AchatsList
 * again and rebind the list, reading the shared App.AchatCatFilter. Parametre.SortCat "T" groups
 * rows by NomCat through CatSorter, while any other value shows a flat list ordered by Name. The
 * strings "Tout", "Tutto" and "All" all act as the no-category-filter value, picked by
 * Parametre.Language FR, IT or anything else.
 */
using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Newtonsoft.Json;
using Plugin.InputKit.Shared.Controls;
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
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArtPanierArticlePage : ContentPage
    {

        /// <summary>
        /// Fresh ArtPanier instance set as the page BindingContext in the constructor; the list
        /// itself is fed with Achat items, not with this object.
        /// </summary>
        Models.ArtPanier viewModel;

        /// <summary>
        /// Stored ArtPanier records, reloaded on each OnAppearing; GetAllAchat and the checkbox
        /// handler read this collection, so it must be loaded before either runs or they work on an
        /// empty one.
        /// </summary>
        ObservableCollection<MemoCourses.Models.ArtPanier> DB_ArtPanierList = new ObservableCollection<MemoCourses.Models.ArtPanier>();
        /// <summary>
        /// Search results, cleared and refilled in place by the search paths of OnAppearing and of
        /// the TextChanged handler.
        /// </summary>
        ObservableCollection<Achat> DB_AchatListFiltered = new ObservableCollection<Achat>();
        ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();
        /// <summary>
        /// Names of the Achat rows inside the active category filter; searches match against these
        /// names and then map each hit back to a DB_AchatsList row by name.
        /// </summary>
        List<string> achatList = new List<string> { };
        /// <summary>
        /// Achat handed over through App.AchatMem; when present, OnAppearing puts its name into the
        /// search bar, and it is reset to null once used.
        /// </summary>
        Models.Achat achatSearched = new Models.Achat();
        /// <summary>
        /// Cached Article records, used only to find an image by name; GetAllAchat reloads the
        /// whole cache when a name is missing from it.
        /// </summary>
        ObservableCollection<Article> DB_ArticleList = new ObservableCollection<Article>();
        ReadAllArticleList dbarticle = new ReadAllArticleList();
        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();
        ObservableCollection<Categotri> DB_CategotriList = new ObservableCollection<Categotri>(); 
        /// <summary>
        /// Active categories of the current list, ordered by OrdreCat in category sort mode or by
        /// NomCat otherwise; the picker shows their names after the no-filter entry.
        /// </summary>
        public List<Categotri> DB_CategotriList_Sorted = new List<Categotri>();
        /// <summary>
        /// Picker items: index 0 is the language's no-filter string, followed by the category names
        /// in DB_CategotriList_Sorted order.
        /// </summary>
        public string[] pickerListCat;
        ObservableCollection<Achat> DB_AchatsListCat = new ObservableCollection<Achat>();
        /// <summary>
        /// Rows on display, rebuilt by GetAllAchat through Clear and Add instead of being replaced,
        /// so any variable or grouping collection holding this instance sees every rebuild.
        /// </summary>
        public ObservableCollection<Achat> DB_AchatsList = new ObservableCollection<Achat>();
        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ReadAllPanierList dbpanier = new ReadAllPanierList();
        ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        ReadAllParametreList dbparametre = new ReadAllParametreList();
        /// <summary>
        /// Settings row in use; it stays a default Parametre when storage has none, so Language
        /// then falls into the default branches and yields "All".
        /// </summary>
        Parametre parametres = new Parametre();
        /// <summary>
        /// Font size copied into each Achat built by GetAllAchat; OnAppearing sets it from
        /// Parametre.NameTextSize before its first GetAllAchat call.
        /// </summary>
        double nametextsize;

        /// <summary>
        /// Rebuilt from scratch whenever grouping is shown; its Items become GroupedAchats, the
        /// grouped ItemsSource.
        /// </summary>
        ObservableGroupingCollection<string, Models.Achat> _groupingCollectionNomCat;
        public ObservableCollection<Grouping<string, Models.Achat>> GroupedAchats;

        public ArtPanierArticlePage()
        {
            InitializeComponent();

            BindingContext = viewModel = new ArtPanier();

            // Loads the article cache once per page instance; OnAppearing does not reload it, and
            // GetAllAchat does so only when a name is missing.
            DB_ArticleList = dbarticle.GetAllArticle();
            App.creation_Page = "ArtPanier";

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Set again on each appearance so the value is restored whenever the page comes back
            // to the front.
            App.creation_Page = "ArtPanier";
            App.contextImgDisplay = "ArtPanierArticlePage";

            // Clears the list name that btnAdd_Clicked stores before opening ArticleEntry, so that
            // value does not outlast the return to this page.
            App.createdFromListeAchats = "";


            // On failure the thread is blocked for two seconds and the read is tried once more; an
            // exception from that second read is not caught here.
            try { DB_ParametreList = dbparametre.GetAllParametre(); }
            catch
            {
                Task.Delay(2000).Wait();
                DB_ParametreList = dbparametre.GetAllParametre();
            }

            // Only the first Parametre row is used; with none, the default object from the field
            // initializer stays in place.
            if (DB_ParametreList.Count() != 0) { parametres = DB_ParametreList[0]; }

            // An empty filter is replaced by the no-filter string of the current language; a null
            // filter is left untouched here.
            if (App.AchatCatFilter == "")
            {
                switch (parametres.Language)
                {
                    case "FR":
                        App.AchatCatFilter = "Tout";
                        break;
                    case "IT":
                        App.AchatCatFilter = "Tutto";
                        break;
                    default:
                        App.AchatCatFilter = "All";
                        break;
                }
            }

            // Example: NameTextSize null becomes "18", giving nametextsize 18.0; the default is
            // written into the in-memory Parametre object.
            if (parametres.NameTextSize == null) { parametres.NameTextSize = "18"; }
            nametextsize = Convert.ToDouble(parametres.NameTextSize);

            // The search bar takes the same hex colour that rows get for their checkbox.
            artPanierSearchBar.BackgroundColor = Color.FromHex(App.colorChkBox);

            // Read now so the category menu handlers can find the ListeAchats record of the
            // current list.
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();

            // Must come before GetAllAchat, which builds every row from this collection.
            DB_ArtPanierList = dbartpanier.GetAllArtPanier();

            GetAllAchat();

            // filter
            if (DB_AchatsList == null)
            {
                // Fallback that binds the list straight to the ArtPanier records returned by the
                // database.
                ArtPanierListView.ItemsSource = await App.Database.GetArtPanierAsync();
            }
            else
            {
                // Consumes the hand-off: App.AchatMem is taken only when App.AchatSearched is set,
                // and both are reset just below so a later appearance starts without it.
                if (App.AchatSearched)
                {
                    achatSearched = App.AchatMem;
                }
                else { achatSearched = null; }

                achatList.Clear();
                App.AchatSearched = false;
                App.AchatMem = null;

                //clear search bar
                artPanierSearchBar.Text = "";

                // build achat list
                if (!(App.AchatCatFilter == "Tout" || App.AchatCatFilter == "Tutto" || App.AchatCatFilter == "All"))
                {
                    // This list only feeds the name search used when a searched item was
                    // handed over, so it holds the names of the filtered category.
                    foreach (Achat achat in DB_AchatsList.Where(x => x.NomCat == App.AchatCatFilter))
                    {
                        achatList.Add(achat.Name);
                    }
                }
                else
                {
                    foreach (Achat achat in DB_AchatsList)
                    {
                        achatList.Add(achat.Name);
                    }
                }


                // display 

                if (DB_ArtPanierList == null)
                {
                    ArtPanierListView.ItemsSource = await App.Database.GetArtPanierAsync();
                }
                else
                {
                    if (achatSearched == null)
                    {
                        if (App.AchatCatFilter != null)
                        {
                            string selectedItem = App.AchatCatFilter;

                            // A real category name keeps the filter; null or the no-filter string
                            // of any language is normalized to the current language's one, e.g.
                            // "Tout" with Language IT becomes "Tutto".
                            if (!(selectedItem == null | selectedItem == "Tutto" | selectedItem == "Tout" | selectedItem == "All"))
                            {
                                pickerCat.Title = selectedItem;
                                pickerCat.TextColor = Color.Black;
                            }
                            else
                            {

                                switch (parametres.Language)
                                {
                                    case "FR":
                                        selectedItem = "Tout";
                                        break;
                                    case "IT":
                                        selectedItem = "Tutto";
                                        break;
                                    default:
                                        selectedItem = "All";
                                        break;
                                }

                                pickerCat.Title = selectedItem;
                                pickerCat.TextColor = Color.Black;
                            }

                            // Rebuilds DB_AchatsList from DB_ArtPanierList again before the
                            // category split below.
                            GetAllAchat();

                            if (selectedItem == "Tout" | selectedItem == "Tutto" | selectedItem == "All")
                            {
                                // DB_AchatsListCat now refers to the same instance as
                                // DB_AchatsList, so each later GetAllAchat Clear also empties and
                                // refills it.
                                DB_AchatsListCat = DB_AchatsList;

                                // SortCat "T": rows are arranged by CatSorter and grouped under
                                // their NomCat; any other value gives one flat list sorted by
                                // Name.
                                if (DB_ParametreList[0].SortCat == "T")
                                {
                                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Models.Achat>(DB_AchatsListCat);

                                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), x => x.NomCat);

                                    GroupedAchats = _groupingCollectionNomCat.Items;

                                    ArtPanierListView.IsGroupingEnabled = true;
                                    ArtPanierListView.ItemsSource = GroupedAchats;
                                }
                                else
                                {
                                    ArtPanierListView.IsGroupingEnabled = false;
                                    ArtPanierListView.ItemsSource = DB_AchatsList.OrderBy(i => i.Name).ToList();
                                }


                            }
                            else
                            {
                                App.AchatCatFilter = selectedItem;

                                // A separate collection holding only the rows of the chosen
                                // category, so DB_AchatsList keeps every row of the list for later
                                // filters.
                                ObservableCollection<Models.Achat> DB_AchatsListCatAll = new ObservableCollection<Achat>();
                                foreach (Achat achat in DB_AchatsList.Where(x => x.NomCat == selectedItem))
                                {
                                    DB_AchatsListCatAll.Add(achat);
                                }

                                if (DB_ParametreList[0].SortCat == "T")
                                {
                                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Models.Achat>(DB_AchatsListCatAll);

                                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), x => x.NomCat);

                                    GroupedAchats = _groupingCollectionNomCat.Items;

                                    ArtPanierListView.IsGroupingEnabled = true;
                                    ArtPanierListView.ItemsSource = GroupedAchats;
                                }
                                else
                                {
                                    ArtPanierListView.IsGroupingEnabled = false;
                                    ArtPanierListView.ItemsSource = DB_AchatsListCatAll.OrderBy(i => i.Name).ToList();
                                }


                            }

                        }
                        else
                        {
                            // Reached only when the filter is null: the whole list is shown
                            // alphabetically without grouping, whatever SortCat holds.
                            pickerCat.Title = App.AchatCatFilter;
                            pickerCat.TextColor = Color.Black;
                            ArtPanierListView.IsGroupingEnabled = false;
                            ArtPanierListView.ItemsSource = DB_AchatsList.OrderBy(i => i.Name).ToList();
                        }

                    }
                    else
                    {
                        // Setting the name raises TextChanged, which already filters by it; the
                        // code below then binds its own ungrouped result.
                        artPanierSearchBar.Text = achatSearched.Name;

                        // Marks a search as active again after the hand-off flags were cleared
                        // above.
                        App.AchatSearched = true;

                        DB_AchatListFiltered.Clear();
                        // Case-insensitive substring match on names from achatList, each hit
                        // mapped to the first DB_AchatsList row with that name. Example: searched
                        // name "Lait" matches "Lait" and "Lait d'amande" but not "Beurre".
                        foreach (string item in achatList.Where(x => (x.ToLower().Contains(achatSearched.Name.ToLower()))))
                        {
                            Models.Achat achat = DB_AchatsList.Where(x => x.Name == item).FirstOrDefault();
                            DB_AchatListFiltered.Add(achat);
                        }

                        if (DB_AchatListFiltered != null)
                        {
                            // The filtered result is shown alphabetically, without grouping.
                            ArtPanierListView.IsGroupingEnabled = false;
                            ArtPanierListView.ItemsSource = DB_AchatListFiltered.OrderBy(i => i.Name).ToList();
                        }
                        else
                        {
                            ArtPanierListView.IsGroupingEnabled = false;
                            ArtPanierListView.ItemsSource = DB_AchatsList.OrderBy(i => i.Name).ToList();
                        }

                        achatSearched = null;

                    }
                }

                //cat picker

                ReadAllCategotriList dbcategotri = new ReadAllCategotriList();
                // Categories are reread on each appearance so changes stored meanwhile show up in
                // the picker.
                DB_CategotriList = dbcategotri.GetAllCategotri();

                // Only active categories belonging to the current list feed the picker.
                IEnumerable<Categotri> categoriefiltered = DB_CategotriList.Where(x => x.NomListe == App.currentListeAchat & x.IsActive);

                if (DB_ParametreList[0].SortCat == "T")
                {
                    // The picker order follows the list order: OrdreCat when grouped by category,
                    // NomCat when sorted alphabetically.
                    DB_CategotriList_Sorted = categoriefiltered.OrderBy(i => i.OrdreCat).ToList();
                }
                else
                {
                    DB_CategotriList_Sorted = categoriefiltered.OrderBy(i => i.NomCat).ToList();
                }


                // Index 0 is always the no-filter string for the language, ahead of the category
                // names. Example: Language IT with categories A and B gives ["Tutto", "A", "B"].
                List<string> pickertitle = new List<string>();
                switch (parametres.Language)
                {
                    case "FR":
                        pickertitle.Add("Tout");
                        break;
                    case "IT":
                        pickertitle.Add("Tutto");
                        break;
                    default:
                        pickertitle.Add("All");
                        break;
                }


                foreach (Categotri categotri in DB_CategotriList_Sorted)
                {
                    string a = categotri.NomCat;
                    pickertitle.Add(a);
                }

                pickerListCat = pickertitle.ToArray();

                pickerCat.ItemsSource = pickerListCat;

            }

        }

        /// <summary>
        /// Runs when a row's checkbox changes: updates the matching ArtPanier, then adds or
        /// refreshes its Panier row when ticked, or deletes it when unticked, and finally reruns
        /// OnAppearing so every list is reloaded from storage.
        /// </summary>
        private async void chkBoxArt_CheckedChanged(object sender, EventArgs e)
        {

            // Panier rows are reread on each change so the existence check below sees what is
            // stored at this moment.
            ReadAllPanierList dbpanier = new ReadAllPanierList();
            DB_PanierList = dbpanier.GetAllPanier();

            var chk = (Plugin.InputKit.Shared.Controls.CheckBox)sender;
            // The row's Achat; its IsChk holds the state this handler acts on, and nothing happens
            // for a sender bound to something other than an Achat.
            Models.Achat achat = chk.BindingContext as Models.Achat;

            if (achat != null)
            {
                // The ArtPanier is matched by Name and NomListe, the same pair later used to find
                // the Panier row.
                Models.ArtPanier artpanier = DB_ArtPanierList.Where(x => x.Name == achat.Name & x.NomListe == achat.NomListe).FirstOrDefault();

                if (artpanier != null)
                {
                    // Ticked means quantity 1 and visible, unticked means quantity 0 and hidden,
                    // applied to both the Achat and the ArtPanier.
                    if (achat.IsChk == true)
                    {
                        artpanier.IsChk = true;
                        achat.QteArt = 1;
                        artpanier.QteArt = 1;
                        artpanier.QteVisible = true;
                    }
                    else
                    {
                        artpanier.IsChk = false;
                        achat.QteArt = 0;
                        artpanier.QteArt = 0;
                        artpanier.QteVisible = false;
                    }

                    // The total is shown only for a non-zero price; the ArtPanier copies that
                    // choice.
                    if(achat.Prix != 0)
                    {
                        achat.TotalVisible = true;
                    }
                    else
                    {
                        achat.TotalVisible = false;
                    }
                    artpanier.TotalVisible = achat.TotalVisible;

                    artpanier.ColorChkBox = App.colorChkBox;
                }

                // Saved before the Panier step, which then branches on the artpanier.IsChk value
                // set above.
                await App.Database.SaveArtPanierAsync(artpanier);

                if (artpanier.IsChk == true)
                {
                    // Looks for an existing Panier row with the same name and list, so a new row
                    // is only created when none is found.
                    Models.Panier panier = DB_PanierList.Where(x => x.Name == achat.Name & x.NomListe == achat.NomListe).FirstOrDefault();

                    if (panier == null)
                    {
                        // QteArt is 1 at this point, so TotalArt equals Prix; e.g. Prix 2.5 gives
                        // TotalArt 2.5. InOut starts at "Out".
                        Models.Panier newpanier = new Models.Panier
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
                            ColorChkBox = artpanier.ColorChkBox
                        };

                        // If the save throws, an identical Panier is built and saved once more; an
                        // exception from that second save is not caught.
                        try { await App.Database.SavePanierAsync(newpanier); }
                        catch
                        {
                            Models.Panier newpanier2 = new Models.Panier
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
                                ColorChkBox = artpanier.ColorChkBox
                            };
                            await App.Database.SavePanierAsync(newpanier2);
                        }

                    }
                    else
                    {
                        // An existing row is reset: IsChk false, InOut "Out", QteArt 1, with
                        // price, total and total visibility refreshed from the Achat.
                        panier.IsChk = false;
                        panier.InOut = "Out";
                        panier.QteArt = 1;
                        panier.Prix = achat.Prix;
                        panier.TotalArt = achat.QteArt * achat.Prix;
                        panier.TotalVisible = achat.TotalVisible;
                        await App.Database.SavePanierAsync(panier);
                    }

                    // Reloads ArtPanier, rebuilds the rows and rebinds the list so the view
                    // matches what was just saved.
                    OnAppearing();

                }
                else
                {
                    // Unticking removes the Panier row of this name and list, when one exists.
                    Models.Panier panier = DB_PanierList.Where(x => x.NomListe == achat.NomListe & x.Name == achat.Name).FirstOrDefault();

                    if (panier != null)
                    {
                        await App.Database.DeletePanierAsync(panier);
                    }

                    // Same lookup as at the start of the handler, so it finds the same object when
                    // the list did not change; this save also forces TotalVisible to false,
                    // overriding the price-based value saved above.
                    Models.ArtPanier artpanierUpdate = DB_ArtPanierList.Where(x => x.NomListe == achat.NomListe & x.Name == achat.Name).FirstOrDefault();

                    if (artpanierUpdate != null)
                    {
                        artpanierUpdate.QteArt = 0;
                        artpanierUpdate.QteVisible = false;
                        artpanierUpdate.TotalVisible = false;
                        await App.Database.SaveArtPanierAsync(artpanierUpdate);
                    }

                    OnAppearing();
                }
            }

        }

        /// <summary>
        /// Filters the rows by the search text within the current category filter; an empty or null
        /// text shows the whole filtered category instead and clears App.AchatSearched.
        /// </summary>
        private void artPanierSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // search / filter list

            if (artPanierSearchBar.Text != "" && artPanierSearchBar.Text != null)
            {
                // Tells OnAppearing that a search is active; there it decides whether App.AchatMem
                // is taken as the searched item.
                App.AchatSearched = true;
                DB_AchatListFiltered.Clear();
                achatList.Clear();

                // Rows are rebuilt from DB_ArtPanierList on each text change, so the filter always
                // starts from the loaded records.
                GetAllAchat();

                ObservableCollection<Models.Achat> catfilteredlist = new ObservableCollection<Achat>();

                // A real category filter restricts the candidates to rows whose NomCat equals it;
                // the no-filter strings keep every row.
                if (!(App.AchatCatFilter == "Tout" || App.AchatCatFilter == "Tutto" || App.AchatCatFilter == "All"))
                {
                    foreach (Achat achat in DB_AchatsList.Where(x => x.NomCat == App.AchatCatFilter))
                    {
                        catfilteredlist.Add(achat);
                    }
                }
                else
                {
                    foreach (Achat achat in DB_AchatsList)
                    {
                        catfilteredlist.Add(achat);
                    }
                }


                // build achat list with cat filter
                foreach (Achat achat in catfilteredlist)
                {
                    achatList.Add(achat.Name);
                }


                // Example: text "to" matches "Tomates" and "Pesto", since both the name and the
                // text are lowered before Contains.
                foreach (string achat in achatList.Where(x => (x.ToLower().Contains(artPanierSearchBar.Text.ToLower()))))
                {
                    Models.Achat achataffiche = DB_AchatsList.Where(x => x.Name == achat).FirstOrDefault();
                    DB_AchatListFiltered.Add(achataffiche);
                }


                if (DB_AchatListFiltered != null)
                {
                    // Grouped by NomCat through CatSorter in category sort mode, otherwise a flat
                    // list ordered by Name.
                    if (DB_ParametreList[0].SortCat == "T")
                    {
                        _groupingCollectionNomCat = new ObservableGroupingCollection<string, Models.Achat>(DB_AchatListFiltered);

                        _groupingCollectionNomCat.ArrangeItems(new CatSorter(), x => x.NomCat);

                        GroupedAchats = _groupingCollectionNomCat.Items;

                        ArtPanierListView.IsGroupingEnabled = true;
                        ArtPanierListView.ItemsSource = GroupedAchats;
                    }
                    else
                    {
                        ArtPanierListView.ItemsSource = DB_AchatListFiltered.OrderBy(i => i.Name).ToList();
                    }

                }
                else
                {
                    if (DB_ParametreList[0].SortCat == "T")
                    {
                        _groupingCollectionNomCat = new ObservableGroupingCollection<string, Models.Achat>(catfilteredlist);

                        _groupingCollectionNomCat.ArrangeItems(new CatSorter(), x => x.NomCat);

                        GroupedAchats = _groupingCollectionNomCat.Items;

                        ArtPanierListView.IsGroupingEnabled = true;
                        ArtPanierListView.ItemsSource = GroupedAchats;
                    }
                    else
                    {
                        ArtPanierListView.ItemsSource = catfilteredlist.OrderBy(i => i.Name).ToList();
                    }
                }

            }
            else
            {
                // Empty text ends the search and shows every row of the current category.
                App.AchatSearched = false;
                DB_AchatListFiltered.Clear();

                achatList.Clear();

                GetAllAchat();


                ObservableCollection<Models.Achat> catfilteredlist = new ObservableCollection<Achat>();

                if (!(App.AchatCatFilter == "Tout" || App.AchatCatFilter == "Tutto" || App.AchatCatFilter == "All"))
                {
                    foreach (Achat achat in DB_AchatsList.Where(x => x.NomCat == App.AchatCatFilter))
                    {
                        catfilteredlist.Add(achat);
                    }
                }
                else
                {
                    // Shares the DB_AchatsList instance instead of copying it, so the grouping
                    // below wraps the live row collection.
                    catfilteredlist = DB_AchatsList;
                }


                if (DB_ParametreList[0].SortCat == "T")
                {
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Models.Achat>(catfilteredlist);

                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), x => x.NomCat);

                    GroupedAchats = _groupingCollectionNomCat.Items;

                    ArtPanierListView.IsGroupingEnabled = true;
                    ArtPanierListView.ItemsSource = GroupedAchats;
                }
                else
                {
                    ArtPanierListView.IsGroupingEnabled = false;
                    ArtPanierListView.ItemsSource = catfilteredlist.OrderBy(i => i.Name).ToList();
                }
            }

        }

        /// <summary>
        /// Applies the picked category: clears the search, stores the choice in App.AchatCatFilter
        /// and App.AchatFavCatFilter, rebuilds the rows and binds either all rows or only that
        /// category, grouped or flat according to SortCat.
        /// </summary>
        private void pickerCat_SelectedIndexChanged(object sender, EventArgs e)
        {
            //clear search bar
            artPanierSearchBar.Text = "";

            //filter
            string selectedItem = (string)pickerCat.SelectedItem;

            // A null selection keeps the previous filter and only shows it again as the title.
            if (pickerCat.SelectedItem != null)
            {
                pickerCat.Title = selectedItem;
                pickerCat.TextColor = Color.Black;
                App.AchatCatFilter = selectedItem;
                App.AchatFavCatFilter = selectedItem;
            }
            else
            {
                pickerCat.Title = App.AchatCatFilter;
                pickerCat.TextColor = Color.Black;
            }

            GetAllAchat();

            if (App.AchatCatFilter == "Tout" | App.AchatCatFilter == "Tutto" | App.AchatCatFilter == "All")
            {
                // Alias of DB_AchatsList, as in OnAppearing, so the grouping wraps the live
                // collection.
                DB_AchatsListCat = DB_AchatsList;

                if (DB_ParametreList[0].SortCat == "T")
                {
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Models.Achat>(DB_AchatsListCat);

                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), x => x.NomCat);

                    GroupedAchats = _groupingCollectionNomCat.Items;

                    ArtPanierListView.IsGroupingEnabled = true;
                    ArtPanierListView.ItemsSource = GroupedAchats;
                }
                else
                {
                    ArtPanierListView.IsGroupingEnabled = false;
                    ArtPanierListView.ItemsSource = DB_AchatsList.OrderBy(i => i.Name).ToList();
                }


            }
            else
            {
                // Separate collection with only the chosen category's rows; DB_AchatsList itself
                // stays complete.
                ObservableCollection<Models.Achat> DB_AchatsListCatAll = new ObservableCollection<Achat>();
                foreach (Achat achat in DB_AchatsList.Where(x => x.NomCat == App.AchatCatFilter))
                {
                    DB_AchatsListCatAll.Add(achat);
                }

                if (DB_ParametreList[0].SortCat == "T")
                {
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Models.Achat>(DB_AchatsListCatAll);

                    _groupingCollectionNomCat.ArrangeItems(new CatSorter(), x => x.NomCat);

                    GroupedAchats = _groupingCollectionNomCat.Items;

                    ArtPanierListView.IsGroupingEnabled = true;
                    ArtPanierListView.ItemsSource = GroupedAchats;
                }
                else
                {
                    ArtPanierListView.IsGroupingEnabled = false;
                    ArtPanierListView.ItemsSource = DB_AchatsListCatAll.OrderBy(i => i.Name).ToList();
                }

            }

        }

        /// <summary>
        /// Replaces DB_AchatsList's content with one Achat per active ArtPanier of the current
        /// list, in DB_ArtPanierList order, copying its fields and adding the article image and
        /// nametextsize. Example: three stored rows, one for another list and one inactive, give a
        /// single Achat.
        /// </summary>
        private void GetAllAchat()
        {
            // Cleared in place, not replaced, so every alias of this collection sees the rebuild.
            DB_AchatsList.Clear();

            // An exception inside the loop is caught below and stops the rebuild, leaving only the
            // rows added so far.
            try
            {
                foreach (ArtPanier artpanier in DB_ArtPanierList.Where(x => x.NomListe == App.currentListeAchat & x.IsActive))
                {
                    string nomliste = artpanier.NomListe;
                    string name = artpanier.Name;
                    float qtearticle = artpanier.QteArt;
                    float prix = artpanier.Prix;
                    float totalarticle = artpanier.TotalArt;
                    bool totalvisible = artpanier.TotalVisible;
                    bool artvisible = artpanier.QteVisible;
                    string note = artpanier.Note;
                    string nomcat = artpanier.NomCat;
                    int ordrecat = artpanier.OrdreCat;
                    string unitemesure = artpanier.UniteMesure;
                    bool ischk = artpanier.IsChk;
                    bool isfav = artpanier.IsFav;
                    byte[] imageart = null;
                    string colorchk = artpanier.ColorChkBox;

                    // Images come from the Article with the same Name; a miss reloads the whole
                    // Article cache once for this row before trying again.
                    Models.Article article = DB_ArticleList.Where(x => x.Name == name).FirstOrDefault();
                    if (article == null)
                    {
                        DB_ArticleList = dbarticle.GetAllArticle();

                        article = DB_ArticleList.Where(x => x.Name == name).FirstOrDefault();
                    }

                    // An article still missing after the reload leaves the row without a picture.
                    imageart = article?.ImageArt;

                    // Every row gets the page-wide nametextsize rather than a size stored per row.
                    DB_AchatsList.Add(new Achat { NomListe = nomliste, Name = name, QteArt = qtearticle, Prix = prix, TotalArt = totalarticle, TotalVisible = totalvisible, QteVisible = artvisible, Note = note, NomCat = nomcat, OrdreCat = ordrecat, UniteMesure = unitemesure, IsChk = ischk, IsFav = isfav, ImageArt = imageart, NameFontSize = nametextsize, ColorChkBox = colorchk });

                }
            }
            catch { }


        }

        /// <summary>
        /// Records the current list as the origin of the new article, sets App.AddArticle and opens
        /// ArticleEntry; OnAppearing clears App.createdFromListeAchats when this page returns.
        /// </summary>
        private async void btnAdd_Clicked(object sender, EventArgs e)
        {
            App.createdFromListeAchats =  App.currentListeAchat;
            App.AddArticle = true;
            await Navigation.PushAsync(new ArticleEntry());
        }

        /// <summary>
        /// Switches to category grouping: stores SortCat "T", groups the rows already in
        /// DB_AchatsList, resets the filter to the language's no-filter value and refills the
        /// picker in OrdreCat order.
        /// </summary>
        private async void menuSortCat_Clicked(object sender, EventArgs e)
        {

            DB_ParametreList[0].SortCat = "T";
            // The in-memory DB_ParametreList[0] changes before the save, so the handlers see "T"
            // at once and the stored row keeps it for later appearances.
            await App.Database.SaveParametreAsync(DB_ParametreList[0]);

          
            // re-arrange achat list
            _groupingCollectionNomCat = new ObservableGroupingCollection<string, Models.Achat>(DB_AchatsList);

            _groupingCollectionNomCat.ArrangeItems(new CatSorter(), x => x.NomCat);

            GroupedAchats = _groupingCollectionNomCat.Items;

            ArtPanierListView.IsGroupingEnabled = true;

            // Raises TextChanged when the text changes; that handler runs with the previous
            // category filter, and the ItemsSource set further down replaces its result.
            artPanierSearchBar.Text = "";

            // Filter list

            switch (parametres.Language)
            {
                case "FR":
                    pickerCat.Title = "Tout";
                    break;
                case "IT":
                    pickerCat.Title = "Tutto";
                    break;
                default:
                    pickerCat.Title = "All";
                    break;
            }
            // The filter takes the picker title, which is the no-filter string of the current
            // language.
            App.AchatCatFilter = pickerCat.Title;

            ArtPanierListView.ItemsSource = GroupedAchats;

            ReadAllCategotriList dbcategotri = new ReadAllCategotriList();
            DB_CategotriList = dbcategotri.GetAllCategotri();

            IEnumerable<Categotri> categoriefiltered = DB_CategotriList.Where(x => x.NomListe == App.currentListeAchat & x.IsActive);

            DB_CategotriList_Sorted = categoriefiltered.OrderBy(i => i.OrdreCat).ToList();

            List<string> pickertitle = new List<string>();

            switch (parametres.Language)
            {
                case "FR":
                    pickertitle.Add("Tout");
                    break;
                case "IT":
                    pickertitle.Add("Tutto");
                    break;
                default:
                    pickertitle.Add("All");
                    break;
            }

            foreach (Categotri categotri in DB_CategotriList_Sorted)
            {
                string a = categotri.NomCat;
                pickertitle.Add(a);
            }

            pickerListCat = pickertitle.ToArray();

            pickerCat.ItemsSource = pickerListCat;


        }

        /// <summary>
        /// Counterpart of menuSortCat_Clicked for SortCat "F": a flat list of every row ordered by
        /// Name, with picker categories ordered by NomCat.
        /// </summary>
        private async void menuSortAlpha_Clicked(object sender, EventArgs e)
        {

            DB_ParametreList[0].SortCat = "F";
            await App.Database.SaveParametreAsync(DB_ParametreList[0]);

            ArtPanierListView.IsGroupingEnabled = false;

            artPanierSearchBar.Text = "";
            // Filter list

            switch (parametres.Language)
            {
                case "FR":
                    pickerCat.Title = "Tout";
                    break;
                case "IT":
                    pickerCat.Title = "Tutto";
                    break;
                default:
                    pickerCat.Title = "All";
                    break;
            }
            App.AchatCatFilter = pickerCat.Title;

            // Shows every row of DB_AchatsList, since the filter was just reset to the no-filter
            // value.
            ArtPanierListView.ItemsSource = DB_AchatsList.OrderBy(i => i.Name).ToList();


            ReadAllCategotriList dbcategotri = new ReadAllCategotriList();
            DB_CategotriList = dbcategotri.GetAllCategotri();

            IEnumerable<Categotri> categoriefiltered = DB_CategotriList.Where(x => x.NomListe == App.currentListeAchat & x.IsActive);

            DB_CategotriList_Sorted = categoriefiltered.OrderBy(i => i.NomCat).ToList();

            List<string> pickertitle = new List<string>();

            switch (parametres.Language)
            {
                case "FR":
                    pickertitle.Add("Tout");
                    break;
                case "IT":
                    pickertitle.Add("Tutto");
                    break;
                default:
                    pickertitle.Add("All");
                    break;
            }

            foreach (Categotri categotri in DB_CategotriList_Sorted)
            {
                string a = categotri.NomCat;
                pickertitle.Add(a);
            }

            pickerListCat = pickertitle.ToArray();

            pickerCat.ItemsSource = pickerListCat;


        }

        /// <summary>
        /// Opens CategorieChoixListPage bound to the ListeAchats record whose NomListe is the
        /// current list, or to null when none matches.
        /// </summary>
        private async void menuChoixCat_Clicked(object sender, EventArgs e)
        {
            ListeAchats listeachat = DB_ListeAchatsList.Where(x => x.NomListe == App.currentListeAchat).FirstOrDefault();

            await Navigation.PushAsync(new CategorieChoixListPage { BindingContext = listeachat });

        }

        /// <summary>
        /// Same lookup as menuChoixCat_Clicked, opening CategorieTriListPage instead.
        /// </summary>
        private async void menuTriCat_Clicked(object sender, EventArgs e)
        {
            ListeAchats listeachat = DB_ListeAchatsList.Where(x => x.NomListe == App.currentListeAchat).FirstOrDefault();

            await Navigation.PushAsync(new CategorieTriListPage { BindingContext = listeachat });
        }

        /// <summary>
        /// SwipeItem derives from MenuItem; its CommandParameter carries the Achat of the swiped
        /// row, which PanierEntry receives as BindingContext.
        /// </summary>
        async void OnEditSwipeItem_Invoked(object sender, EventArgs e)
        {
            Models.Achat achat = (Models.Achat)((MenuItem)(sender as SwipeItem)).CommandParameter;
            await Navigation.PushAsync(new PanierEntry { BindingContext = achat });

        }

        /// <summary>
        /// Opens PopupProductPage as a popup, bound to the same object as the tapped ImageButton;
        /// any other sender is ignored.
        /// </summary>
        private async void btnImgProduct_Clicked(object sender, EventArgs e)
        {
            var img = sender as ImageButton;
            if (img != null)
            {
                var testBinding = img.BindingContext;
                await Navigation.PushPopupAsync(new PopupProductPage { BindingContext = testBinding });
            }


        }

    }
}
