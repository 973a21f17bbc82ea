/*
 * Lists the stored articles in one list view, narrowed by a category picker and a search bar and
 * shown either grouped by category or flat in name order. OnAppearing reads the settings row and
 * the articles, applies the category filter and any search remembered in static App fields, and
 * then fills the picker. The search, picker and delete handlers each reload the articles and
 * reassign ItemsSource, while the two sort menu handlers save SortCatArt ("T" grouped, "F" flat).
 * The "all" entry of the picker is Tout, Tutto or All, chosen by the Language setting.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using MemoCourses.ViewModels;
using MemoCourses.Models;
using Rg.Plugins.Popup.Extensions;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticlePage : ContentPage
    {

        /// <summary>
        /// Picker entries: the "all" word for the current language first, then every category's
        /// NomCat in sorted order, for example All, Drinks, Fruit.
        /// </summary>
        public string[] pickerListCat;
        /// <summary>
        /// Settings row taken from DB_ParametreList in OnAppearing; the sort menu handlers read its
        /// Language, so they rely on OnAppearing having run.
        /// </summary>
        Parametre parametres;
        /// <summary>
        /// Name text size parsed from the NameTextSize setting, which defaults to "18" when unset.
        /// </summary>
        double nametextsize;

        /// <summary>
        /// Rebuilt from scratch whenever the grouped display is shown; its Items become
        /// GroupedArticles and the list's ItemsSource.
        /// </summary>
        ObservableGroupingCollection<string, Article> _groupingCollectionNomCat;
        public ObservableCollection<Grouping<string, Article>> GroupedArticles;


        public ObservableCollection<Article> Articles { get; set; }
        public ObservableCollection<Article> ArticlesCat { get; set; }
        public ObservableCollection<Article> ArticlesFiltre { get; set; }

        /// <summary>
        /// Full article list; GetAllArticles replaces this reference, so an alias such as
        /// DB_ArticleListCat keeps pointing at the collection it was given.
        /// </summary>
        ObservableCollection<Article> DB_ArticleList = new ();
        ObservableCollection<Article> DB_ArticleListFiltered = new();
        /// <summary>
        /// Articles of the selected category; refilled in place by the delete handler, but set to
        /// the same object as DB_ArticleList on the all-categories path.
        /// </summary>
        ObservableCollection<Article> DB_ArticleListCat = new();

        ReadAllArticleList dbarticle = new ();

        /// <summary>
        /// Names the search matches against: those in the current category, or all names when an
        /// "all" word is selected.
        /// </summary>
        List<string> articleList = new();
        /// <summary>
        /// Article remembered from App.ArticleMem when the page reappears after a search; null when
        /// none is pending.
        /// </summary>
        Article articleSearched = new();

        /// <summary>
        /// Panier and ArtPanier rows, read only while deleting an article to remove the rows that
        /// share its name.
        /// </summary>
        ObservableCollection<Panier> DB_PanierList = new ();
        ObservableCollection<ArtPanier> DB_ArtPanierList = new ();
        ObservableCollection<Categorie> DB_CategorieList = new();
        public List<Categorie> DB_CategorieList_Sorted = new();
        ObservableCollection<Categotri> DB_CategotriList = new();
        public List<Categotri> DB_CategotriList_Sorted = new();

        /// <summary>
        /// Index 0 is the settings row read by every handler that rebuilds the list and by the sort
        /// menu handlers, which also save it back.
        /// </summary>
        ObservableCollection<Parametre> DB_ParametreList = new();
        ReadAllParametreList dbparametre = new ();



        public ArticlePage()
        {
            InitializeComponent();


            // The constructor already loads the articles; OnAppearing reloads them and sets
            // creation_Page again on each appearance.
            DB_ArticleList = dbarticle.GetAllArticle();

            App.creation_Page = "Article";

        }
        /// <summary>
        /// Runs on every appearance: reads settings, resets one-shot App search state, picks which
        /// articles to show, then refills the picker; if the article list comes back null it shows
        /// the database's async query result and returns before the picker is filled.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            App.creation_Page = "Article";
            App.createdFromListeAchats = "";

            App.contextImgDisplay = "ArticlePage";

            // On an exception the read is retried once after a two-second Wait that blocks the
            // calling thread; a second failure is not caught and leaves this async void method.
            try
            {
                DB_ParametreList = dbparametre.GetAllParametre();
            }
            catch
            {
                Task.Delay(2000).Wait();
                DB_ParametreList = dbparametre.GetAllParametre();
            }

            if (DB_ParametreList.Count() != 0)
            {
                // Only the first settings row is used; any further rows are ignored.
                parametres = DB_ParametreList[0];
            }
            else
            {
                // No settings row: an empty one in memory, read below as the defaults.
                DB_ParametreList.Add(parametres = new Parametre());
            }
            // An empty or null filter becomes the "all" word of the language: "FR" gives Tout,
            // "IT" gives Tutto, any other value, null included, gives All.
            if (App.ArticleCatFilter == "" | App.ArticleCatFilter == null)
            {
                switch (parametres.Language)
                {
                    case "FR":
                        App.ArticleCatFilter = "Tout";
                        pickerCat.SelectedItem = "Tout";
                        break;
                    case "IT":
                        App.ArticleCatFilter = "Tutto";
                        pickerCat.SelectedItem = "Tutto";
                        break;
                    default:
                        App.ArticleCatFilter = "All";
                        pickerCat.SelectedItem = "All";
                        break;
                }

            }


            if (DB_ParametreList[0].NameTextSize == null)
            {
                DB_ParametreList[0].NameTextSize = "18";
            }
            nametextsize = Convert.ToDouble(DB_ParametreList[0].NameTextSize);
            // Bar colors come from the App.colorChkBox hex string, and only when the page is
            // hosted directly in a NavigationPage.
            if (this.Parent is NavigationPage navPage)
            {
                navPage.BarBackgroundColor = Color.FromHex(App.colorChkBox);
                articleSearchBar.BackgroundColor = Color.FromHex(App.colorChkBox);

            }


            DB_ArticleList = dbarticle.GetAllArticle();
            GetAllArticles();
            // With a null list the database's async query fills the view directly and the method
            // returns early, so the picker below is not refilled.
            if(DB_ArticleList == null)
            {
                 ArticleListView.ItemsSource = await App.Database.GetArticleAsync();
                 return;
            }
            else
            {


                // App.ArticleSearched with App.ArticleMem carry a search across navigation; both
                // are cleared just below, so the remembered article is applied on this appearance
                // only.
                if (App.ArticleSearched == true)
                {
                    articleSearched = App.ArticleMem;

                }
                else
                {
                    articleSearched = null;
                }
                articleList.Clear();

                App.ArticleSearched = false;
                App.ArticleMem = null;
                // Clearing the bar raises articleSearchBar_TextChanged when it held text; the
                // branches below then replace what that handler showed.
                articleSearchBar.Text = "";
                // Search candidates are the names in the selected category, compared exactly with
                // NomCat; any of the three "all" words, whatever the language, takes every name.
                var articleLists = DB_ArticleList.Where(x => x.NomCat == App.ArticleCatFilter);
                if (App.ArticleCatFilter != "Tout" && App.ArticleCatFilter != "Tutto" && App.ArticleCatFilter != "All")
                {
                    foreach (var article in articleLists)
                    {

                        articleList.Add(article.Name);
                    }

                }
                else
                {

                    foreach (var article in DB_ArticleList)
                    {

                        articleList.Add(article.Name);
                    }
                }
                if(DB_ArticleList == null)
                {
                    ArticleListView.ItemsSource = await App.Database.GetArticleAsync();
                }
                else 
                { 

                if (articleSearched == null)
                    {
                        if (App.ArticleCatFilter != null)
                        {
                            string cat = App.ArticleCatFilter;
                            // A stored "all" word is redisplayed in the current language: filter
                            // "Tout" with Language "IT" gives cat "Tutto" for the title and the
                            // checks below.
                            if (cat != null && App.ArticleCatFilter != "Tutto" && App.ArticleCatFilter != "Tout" && App.ArticleCatFilter != "All")
                            {

                                pickerCat.Title = cat;
                                pickerCat.TextColor = Color.Black;
                            }
                            else
                            {

                                switch (parametres.Language)
                                {
                                    case "FR":
                                        cat = "Tout";
                                        break;
                                    case "IT":
                                        cat = "Tutto";
                                        break;
                                    default:
                                        cat = "All";
                                        break;
                                }
                                pickerCat.Title = cat;
                                pickerCat.TextColor = Color.Black;
                            }

                            GetAllArticles();
                            // cat is tested here rather than App.ArticleCatFilter, so the "all"
                            // word of any language reaches this branch.
                            if (cat == "Tout" | cat == "Tutto" | cat == "All" | cat == null)
                            {
                                DB_ArticleListCat = DB_ArticleList;
                                // SortCatArt "T" shows groups arranged with CatSorterArt on the
                                // NomCat key; any other value, null included, shows a flat list
                                // sorted by Name.
                                if (DB_ParametreList[0].SortCatArt == "T")
                                {
                                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Article>(DB_ArticleListCat);
                                    _groupingCollectionNomCat.ArrangeItems(new CatSorterArt(), x => x.NomCat);
                                    GroupedArticles = _groupingCollectionNomCat.Items;
                                    ArticleListView.IsGroupingEnabled = true;
                                    ArticleListView.ItemsSource = GroupedArticles;
                                }
                                else
                                {
                                    ArticleListView.IsGroupingEnabled = false;
                                    // ToList takes a snapshot, so later changes to DB_ArticleList
                                    // do not reach the view until ItemsSource is assigned again.
                                    ArticleListView.ItemsSource = DB_ArticleList.OrderBy(i => i.Name).ToList();
                                }

                            }
                            else
                            {
                                if (App.ArticleCatFilter == "")
                                {
                                    App.ArticleCatFilter = cat;
                                }

                                ObservableCollection<Article> ArticleListCat = new();

                                // Only articles whose NomCat equals the filter exactly, case
                                // included, go into the category list.
                                var articleListss = DB_ArticleList.Where(x => x.NomCat == App.ArticleCatFilter);

                                foreach (Article article in articleListss)
                                {
                                    ArticleListCat.Add(article);
                                }
                                if (DB_ParametreList[0].SortCatArt == "T")
                                {
                                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Article>(ArticleListCat);
                                    _groupingCollectionNomCat.ArrangeItems(new CatSorterArt(), x => x.NomCat);
                                    GroupedArticles = _groupingCollectionNomCat.Items;
                                    ArticleListView.IsGroupingEnabled = true;
                                    ArticleListView.ItemsSource = GroupedArticles;
                                }
                                else
                                {
                                    ArticleListView.IsGroupingEnabled = false;
                                    ArticleListView.ItemsSource = ArticleListCat.OrderBy(i => i.Name).ToList();

                                }

                            }
                        }
                        else
                        {
                            pickerCat.Title = App.ArticleCatFilter;
                            pickerCat.TextColor = Color.Black;
                            ArticleListView.IsGroupingEnabled = false;
                            ArticleListView.ItemsSource = DB_ArticleList.OrderBy(i => i.Name).ToList();
                        }



                    }
                    else
                    {

                        // Setting Text raises articleSearchBar_TextChanged, which ends by clearing
                        // App.ArticleSearched; the next line sets it back to true, and the list
                        // built below replaces the one that handler showed.
                        articleSearchBar.Text = articleSearched.Name;
                        App.ArticleSearched = true;


                        DB_ArticleListFiltered.Clear();
                        // Case-insensitive substring match through ToLower on both sides, limited
                        // to the current category: remembered name "milk" matches "Milk" and "Oat
                        // milk".
                        foreach (var item in articleList.Where(x => x.ToLower().Contains(articleSearched.Name.ToLower())))
                        {
                            // Each matching name maps back to the first article with that name, so
                            // two articles named "Milk" both match and the first one is added
                            // twice.
                            var FilteredArticle = DB_ArticleList.Where(x => x.Name == item).FirstOrDefault();
                            DB_ArticleListFiltered.Add(FilteredArticle);
                        }


                        if (DB_ArticleListFiltered != null)
                        {
                            ArticleListView.IsGroupingEnabled = false;
                            ArticleListView.ItemsSource = DB_ArticleListFiltered.OrderBy(i => i.Name).ToList();

                        }
                        else
                        {
                            ArticleListView.IsGroupingEnabled = false;
                            ArticleListView.ItemsSource = DB_ArticleList.OrderBy(i => i.Name).ToList();
                        }

                        articleSearched = null;
                    }
                }    
                }
            

            // Picker entries are rebuilt on each appearance so new categories and a changed
            // Language show up; category names are ordered with the default string comparer.
            ReadAllCategorieList categorie = new ReadAllCategorieList();
            DB_CategorieList = categorie.GetAllCategorie();
            DB_CategorieList_Sorted = DB_CategorieList.OrderBy(i => i.NomCat).ToList();

            var pickerList = new List<string>();
            switch (parametres.Language)
            {
                case "FR":
                    pickerList.Add("Tout");
                    break;
                case "IT":
                    pickerList.Add("Tutto");
                    break;
                default:
                    pickerList.Add("All");
                    break;
            }
            foreach (var categorieList in DB_CategorieList_Sorted)
            {
                string listPick = categorieList.NomCat;
                pickerList.Add(listPick);
            }
            pickerListCat = pickerList.ToArray();
            pickerCat.ItemsSource = pickerListCat;
        }


        #region events

        /// <summary>
        /// App.AddArticle is set before pushing ArticleEntry without a BindingContext; the edit
        /// paths push it with the Article instead and leave the flag as it is.
        /// </summary>
        private async void ArticleAdded_Clicked(object sender, EventArgs e)
        {

            App.AddArticle = true;
            await Navigation.PushAsync(new ArticleEntry());

        }

        private async void ArticleListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // ItemSelected also fires with a null item when the selection is cleared; that event
            // is ignored.
            if (e.SelectedItem != null)
            {


                await Navigation.PushAsync(new ArticleEntry
                {
                    BindingContext = e.SelectedItem as Article
                }); ;

            }
        }

        /// <summary>
        /// Rebuilds the view on each change of text: with text, the current category's articles
        /// whose names contain it; with an empty bar, the whole category. App.ArticleSearched is
        /// true only while the filtered list is built and false when the handler returns.
        /// </summary>
        void articleSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (articleSearchBar.Text != "" && articleSearchBar.Text != null)
            {
                App.ArticleSearched = true;
                DB_ArticleListFiltered.Clear();
                articleList.Clear();
                // GetAllArticles reloads first, so each change of text reads the article table
                // again.
                GetAllArticles();

                var articleLists = DB_ArticleList.Where(x => x.NomCat == App.ArticleCatFilter);
                ObservableCollection<Article> ArticleListCat = new();
                if (App.ArticleCatFilter != "Tout" && App.ArticleCatFilter != "Tutto" && App.ArticleCatFilter != "All")
                {
                    foreach (var article in articleLists)
                    {

                        ArticleListCat.Add(article);
                    }

                }
                else
                {

                    foreach (var article in DB_ArticleList)
                    {

                        ArticleListCat.Add(article);
                    }
                }
                foreach (var article in ArticleListCat)
                {

                    articleList.Add(article.Name);
                }
                // Matching ignores case: typing "to" keeps "Tomatoes" and "Potatoes" but not
                // "Milk".
                foreach (var item in articleList.Where(x => x.ToLower().Contains(articleSearchBar.Text.ToLower())))
                {
                    var FilteredArticle = DB_ArticleList.Where(x => x.Name == item).FirstOrDefault();
                    DB_ArticleListFiltered.Add(FilteredArticle);
                }
                
                if (DB_ArticleListFiltered != null)
                {
                    if (DB_ParametreList[0].SortCatArt == "T")
                    {
                        _groupingCollectionNomCat = new ObservableGroupingCollection<string, Article>(DB_ArticleListFiltered);
                        _groupingCollectionNomCat.ArrangeItems(new CatSorterArt(), x => x.NomCat);
                        GroupedArticles = _groupingCollectionNomCat.Items;
                        ArticleListView.IsGroupingEnabled = true;
                        ArticleListView.ItemsSource = GroupedArticles;
                    }
                    else
                    {
                        ArticleListView.ItemsSource = DB_ArticleListFiltered.OrderBy(i => i.Name).ToList();

                    }
                }
                else
                {
                    if (DB_ParametreList[0].SortCatArt == "T")
                    {
                        _groupingCollectionNomCat = new ObservableGroupingCollection<string, Article>(ArticleListCat);
                        _groupingCollectionNomCat.ArrangeItems(new CatSorterArt(), x => x.NomCat);
                        GroupedArticles = _groupingCollectionNomCat.Items;
                        ArticleListView.IsGroupingEnabled = true;
                        ArticleListView.ItemsSource = GroupedArticles;
                    }
                    else
                    {
                        ArticleListView.ItemsSource = ArticleListCat.OrderBy(i => i.Name).ToList();

                    }

                }


                App.ArticleSearched = false;



            }
            else
            {
                App.ArticleSearched = false;

                DB_ArticleListFiltered.Clear();
                articleList.Clear();
                GetAllArticles();

                var articleLists = DB_ArticleList.Where(x => x.NomCat == App.ArticleCatFilter);
                ObservableCollection<Article> ArticleListCat = new();
                if (App.ArticleCatFilter != "Tout" && App.ArticleCatFilter != "Tutto" && App.ArticleCatFilter != "All")
                {
                    foreach (var article in articleLists)
                    {

                        ArticleListCat.Add(article);
                    }

                }
                else
                {

                    // For the "all" words the category list is DB_ArticleList itself, not a copy,
                    // so the grouping below is built over that same collection.
                    ArticleListCat = DB_ArticleList;
                }

                {
                    if (DB_ParametreList[0].SortCatArt == "T")
                    {
                        _groupingCollectionNomCat = new ObservableGroupingCollection<string, Article>(ArticleListCat);
                        _groupingCollectionNomCat.ArrangeItems(new CatSorterArt(), x => x.NomCat);
                        GroupedArticles = _groupingCollectionNomCat.Items;
                        ArticleListView.IsGroupingEnabled = true;
                        ArticleListView.ItemsSource = GroupedArticles;
                    }
                    else
                    {
                        ArticleListView.ItemsSource = ArticleListCat.OrderBy(i => i.Name).ToList();

                    }
                }
                App.ArticleSearched = false;
            }
        }

        private void pickerCat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the bar first raises articleSearchBar_TextChanged when it held text; that
            // handler still sees the old filter, and the list built below replaces its result.
            articleSearchBar.Text = "";
            string cat = (string)pickerCat.SelectedItem;
            // A null selection leaves App.ArticleCatFilter unchanged and only puts it back in the
            // title.
            if (pickerCat.SelectedItem != null)
            {

                pickerCat.Title = cat;
                pickerCat.TextColor = Color.Black;
                App.ArticleCatFilter = cat;

            }
            else
            {


                pickerCat.Title = App.ArticleCatFilter;
                pickerCat.TextColor = Color.Black;
            }
            GetAllArticles();
            // Any of the three "all" words selects every article, whatever the Language setting.
            if (App.ArticleCatFilter == "Tout" | App.ArticleCatFilter == "Tutto" | App.ArticleCatFilter == "All")
            {
                // The selected-category path below builds a new local collection instead, leaving
                // DB_ArticleListCat as it was.
                DB_ArticleListCat = DB_ArticleList;
                if (DB_ParametreList[0].SortCatArt == "T")
                {
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Article>(DB_ArticleListCat);
                    _groupingCollectionNomCat.ArrangeItems(new CatSorterArt(), x => x.NomCat);
                    GroupedArticles = _groupingCollectionNomCat.Items;
                    ArticleListView.IsGroupingEnabled = true;
                    ArticleListView.ItemsSource = GroupedArticles;
                }
                else
                {
                    ArticleListView.IsGroupingEnabled = false;
                    ArticleListView.ItemsSource = DB_ArticleList.OrderBy(i => i.Name).ToList();
                }

            }
            else
            {
                ObservableCollection<Article> ArticleListCat = new();

                var articleList = DB_ArticleList.Where(x => x.NomCat == App.ArticleCatFilter);

                foreach (Article article in articleList)
                {
                    ArticleListCat.Add(article);
                }
                if (DB_ParametreList[0].SortCatArt == "T")
                {
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Article>(ArticleListCat);
                    _groupingCollectionNomCat.ArrangeItems(new CatSorterArt(), x => x.NomCat);
                    GroupedArticles = _groupingCollectionNomCat.Items;
                    ArticleListView.IsGroupingEnabled = true;
                    ArticleListView.ItemsSource = GroupedArticles;
                }
                else
                {
                    ArticleListView.IsGroupingEnabled = false;
                    ArticleListView.ItemsSource = ArticleListCat.OrderBy(i => i.Name).ToList();

                }
            }


        }

        /// <summary>
        /// The swipe item's CommandParameter carries the row's Article, which becomes the edit
        /// page's BindingContext.
        /// </summary>
        private async void OnEditSwipeItem_Invoked(object sender, EventArgs e)
        {

            Article _article = (Article)((MenuItem)sender).CommandParameter;
            await Navigation.PushAsync(new ArticleEntry { BindingContext = _article });

        }

        /// <summary>
        /// Deletes the article, then every Panier and ArtPanier row with the same Name, and
        /// rebuilds the view from the reloaded list for the current filter and sort.
        /// </summary>
        private async void OnDeleteSwipeItem_Invoked(object sender, EventArgs e)
        {
            var swipeItem = (sender as SwipeItem);
            Article _article = (Article)((MenuItem)swipeItem).CommandParameter;

            await App.Database.DeleteArticleAsync(_article);

            ReadAllPanierList Rpanierlist = new ();
            DB_PanierList = Rpanierlist.GetAllPanier();
            // Rows are matched by Name, not by id: every Panier row named "Milk" goes when an
            // article named "Milk" is deleted.
            foreach (var panierList in DB_PanierList)
            {

                if (panierList.Name == _article.Name)

                {
                    await App.Database.DeletePanierAsync(panierList);
                }
            }

            ReadAllArtPanierList ArtPanierList = new ();
            DB_ArtPanierList = ArtPanierList.GetAllArtPanier();
            foreach (var artpanierList in DB_ArtPanierList)
            {

                if (artpanierList.Name == _article.Name)

                {
                    await App.Database.DeleteArtPanierAsync(artpanierList);
                }
            }
            App.AddArticle = false;

            // The list is reloaded after the delete and the deleted article is then also removed
            // from it before the view is built.
            GetAllArticles();
            if (DB_ArticleList != null)
            {
                DB_ArticleList.Remove(_article);
            }
            // Here only "F" gives the flat list; any other value, "T" or null, takes the grouped
            // branch.
            if (DB_ParametreList[0].SortCatArt == "F")
            {
                // The filtered list is rebuilt before the check below; on an "all" word the branch
                // shows DB_ArticleList instead.
                if (DB_ArticleListCat.Count != 0)
                {
                    DB_ArticleListCat.Clear();
                }
                var articleList = DB_ArticleList.Where(x => x.NomCat == App.ArticleCatFilter);
                foreach (Article article in articleList)
                {
                    DB_ArticleListCat.Add(article);
                }
                if (App.ArticleCatFilter == "Tout" | App.ArticleCatFilter == "Tutto" | App.ArticleCatFilter == "All")
                {
                    ArticleListView.IsGroupingEnabled = false;
                    ArticleListView.ItemsSource = DB_ArticleList.OrderBy(i => i.Name).ToList();
                }
                else
                {
                    ArticleListView.IsGroupingEnabled = false;
                    ArticleListView.ItemsSource = DB_ArticleListCat.OrderBy(i => i.Name).ToList();

                }
            }
            else
            {
                if (App.ArticleCatFilter == "Tout" | App.ArticleCatFilter == "Tutto" | App.ArticleCatFilter == "All")
                {
                    ArticleListView.IsGroupingEnabled = true;
                    // With an "all" word the groups are built straight over DB_ArticleList;
                    // otherwise over the refilled DB_ArticleListCat.
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Article>(DB_ArticleList);
                    _groupingCollectionNomCat.ArrangeItems(new CatSorterArt(), x => x.NomCat);
                    GroupedArticles = _groupingCollectionNomCat.Items;
                    ArticleListView.IsGroupingEnabled = true;
                    ArticleListView.ItemsSource = GroupedArticles;
                }
                else
                {
                    if (DB_ArticleListCat.Count != 0)
                    {
                        DB_ArticleListCat.Clear();
                    }
                    var articleList = DB_ArticleList.Where(x => x.NomCat == App.ArticleCatFilter);
                    foreach (Article article in articleList)
                    {
                        DB_ArticleListCat.Add(article);
                    }
                    _groupingCollectionNomCat = new ObservableGroupingCollection<string, Article>(DB_ArticleListCat);
                    _groupingCollectionNomCat.ArrangeItems(new CatSorterArt(), x => x.NomCat);
                    GroupedArticles = _groupingCollectionNomCat.Items;
                    ArticleListView.IsGroupingEnabled = true;
                    ArticleListView.ItemsSource = GroupedArticles;
                }
            }
        }
        #endregion


        #region methods

        /// <summary>
        /// Clear empties the collection the field held before the reload, which DB_ArticleListCat
        /// shares after an all-categories display; the field then takes whatever GetAllArticle
        /// returns.
        /// </summary>
        private void GetAllArticles()
        {
            DB_ArticleList.Clear();
            ReadAllArticleList dbarticle = new ReadAllArticleList();
            DB_ArticleList = dbarticle.GetAllArticle();

        }

        /// <summary>
        /// Any sender other than an ImageButton is ignored.
        /// </summary>
        private async void btnImgProduct_Clicked(object sender, EventArgs e)
        {
            var btn = sender as ImageButton;

            if (btn != null)
            {
                var stacklayout = btn.BindingContext;
                // The popup binds to the tapped row's article.
                await Navigation.PushPopupAsync(new PopupProductPage { BindingContext = stacklayout });
            }
        }
        /// <summary>
        /// True when x contains the remembered search name, ignoring case; articleSearched must not
        /// be null.
        /// </summary>
        bool tv(string x)
        {
            return x.ToLower().Contains(articleSearched.Name.ToLower());
        }

        

        /// <summary>
        /// Saves SortCatArt "T", resets the search and the picker to the "all" word, shows the
        /// loaded articles grouped without reading the table again, then refills the picker.
        /// </summary>
        private async void menuSortCat_Clicked(object sender, EventArgs e)
        {
            DB_ParametreList[0].SortCatArt = "T";
            // The setting is saved before the view changes; setting pickerCat.SelectedItem below
            // can raise pickerCat_SelectedIndexChanged, whose list the grouping built afterwards
            // replaces.
            await App.Database.SaveParametreAsync(DB_ParametreList[0]);
            articleSearchBar.Text = "";
            switch (parametres.Language)
            {
                case "FR":
                    pickerCat.Title = "Tout";
                    pickerCat.SelectedItem = "Tout";
                    break;
                case "IT":
                    pickerCat.Title = "Tutto";
                    pickerCat.SelectedItem = "Tutto";
                    break;
                default:
                    pickerCat.Title = "All";
                    pickerCat.SelectedItem = "All";
                    break;
            }

            // Uses DB_ArticleList as last loaded, with no call to GetAllArticles.
            _groupingCollectionNomCat = new ObservableGroupingCollection<string, Article>(DB_ArticleList);
            _groupingCollectionNomCat.ArrangeItems(new CatSorterArt(), x => x.NomCat);
            GroupedArticles = _groupingCollectionNomCat.Items;
            ArticleListView.IsGroupingEnabled = true;
            ArticleListView.ItemsSource = GroupedArticles;


            // Picker entries are rebuilt the same way as at the end of OnAppearing.
            ReadAllCategorieList categorie = new ();
            DB_CategorieList = categorie.GetAllCategorie();
            DB_CategorieList_Sorted = DB_CategorieList.OrderBy(i => i.NomCat).ToList();

            var pickerList = new List<string>();
            switch (parametres.Language)
            {
                case "FR":
                    pickerList.Add("Tout");
                    break;
                case "IT":
                    pickerList.Add("Tutto");
                    break;
                default:
                    pickerList.Add("All");
                    break;
            }
            foreach (var categorieList in DB_CategorieList_Sorted)
            {
                string listPick = categorieList.NomCat;
                pickerList.Add(listPick);
            }
            pickerListCat = pickerList.ToArray();
            pickerCat.ItemsSource = pickerListCat;
        }

        /// <summary>
        /// Saves SortCatArt "F" and shows the loaded articles flat by Name, then resets search,
        /// picker and picker entries as the grouped handler does.
        /// </summary>
        private async void menuSortAlpha_Clicked(object sender, EventArgs e)
        {
            DB_ParametreList[0].SortCatArt = "F";
            await App.Database.SaveParametreAsync(DB_ParametreList[0]);
            // Resetting the bar and picker afterwards can raise their handlers, which now read
            // SortCatArt "F" and so also build flat lists.
            ArticleListView.IsGroupingEnabled = false;

            ArticleListView.ItemsSource = DB_ArticleList.OrderBy(i => i.Name).ToList();
            articleSearchBar.Text = "";
            switch (parametres.Language)
            {
                case "FR":
                    pickerCat.Title = "Tout";
                    pickerCat.SelectedItem = "Tout";
                    break;
                case "IT":
                    pickerCat.Title = "Tutto";
                    pickerCat.SelectedItem = "Tutto";
                    break;
                default:
                    pickerCat.Title = "All";
                    pickerCat.SelectedItem = "All";
                    break;
            }


            // Reads the categories again so the picker matches the table.
            ReadAllCategorieList categorie = new ();
            DB_CategorieList = categorie.GetAllCategorie();
            DB_CategorieList_Sorted = DB_CategorieList.OrderBy(i => i.NomCat).ToList();

            var pickerList = new List<string>();
            switch (parametres.Language)
            {
                case "FR":
                    pickerList.Add("Tout");
                    break;
                case "IT":
                    pickerList.Add("Tutto");
                    break;
                default:
                    pickerList.Add("All");
                    break;
            }
            foreach (var categorieList in DB_CategorieList_Sorted)
            {
                string listPick = categorieList.NomCat;
                pickerList.Add(listPick);
            }
            pickerListCat = pickerList.ToArray();
            pickerCat.ItemsSource = pickerListCat;
        }
        #endregion
    }
}
