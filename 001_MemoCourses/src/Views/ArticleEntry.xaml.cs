/*
 * Provides the page for creating, editing and deleting an article, and keeps the shopping-list
 * rows that carry its name in step with it. OnAppearing reads the bound Article, fills the
 * category, unit and shopping-list pickers from the database, and chooses which image to show. The
 * picker handlers and the gallery button then change that same Article object and the page's image
 * fields. btnSave_Clicked checks the name and category, picks the image bytes to store, and
 * branches on two things: whether the article is new (its ID was 0 when the page appeared) and
 * whether a stored article already has the typed name. Names link an article to its Panier and
 * ArtPanier rows, so a save or rename rewrites those rows and a delete removes them. Static App
 * values such as AddArticle, creation_Page, the category filters, createdFromListeAchats,
 * productByte and nameBlocked carry state between this page and others, and are reset here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using zxing = ZXing.Net.Mobile.Forms;
using MemoCourses.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZXing.Net.Mobile.Forms;
using ZXing;
using Rg.Plugins.Popup.Extensions;
using MemoCourses.ViewModels;
using System.IO;
using System.Reflection;
using Xamarin.Essentials;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleEntry : ContentPage
    {
        /// <summary>
        /// The Article created in the constructor and set as BindingContext; OnAppearing reads it
        /// back into _article, so both name the same object unless another page replaces the
        /// BindingContext.
        /// </summary>
        private Article viewModel;
        /// <summary>
        /// The Article being edited; the picker handlers, the image code and all save branches read
        /// and change this object.
        /// </summary>
        private Article _article;
        private ArtPanier _artpanier;
        ObservableCollection<Categorie> DB_CategorieList = new ObservableCollection<Categorie>();
        ObservableCollection<Categorie> DB_Catego = new ObservableCollection<Categorie>();
        public List<Categorie> DB_CategorieList_Sorted = new List<Categorie>();
        ObservableCollection<Unit> DB_UnitList = new ObservableCollection<Unit>();
        public List<Unit> DB_UnitList_Sorted = new List<Unit>();
        /// <summary>
        /// Image bytes from the article as it appeared; replaced by the embedded default picture
        /// when the article has none.
        /// </summary>
        public byte[] imageByte;
        public byte[] newimageByte;
        /// <summary>
        /// Full-size bytes of a photo picked from the gallery; when not null, save stores
        /// resizedImageByte instead of imageByte, and OnAppearing shows these bytes.
        /// </summary>
        public byte[] newImageByte;
        /// <summary>
        /// The 250x250 copy of newImageByte that is written to the article's ImageArt.
        /// </summary>
        public byte[] resizedImageByte;
        bool imageChanged;
        bool imageGallery;
        bool imageInternet;
        ObservableCollection<Article> DB_ArticleList = new ObservableCollection<Article>();
        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        public List<ListeAchats> DB_ListeAchatsList_Sorted = new List<ListeAchats>();
        /// <summary>
        /// Panier rows already updated by a save of an existing article; later ArtPanier rows whose
        /// category matches one of these are set active.
        /// </summary>
        public List<Panier> DB_PanierListNewCat = new List<Panier>();
        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();
        ObservableCollection<Categotri> DB_CategotriList = new ObservableCollection<Categotri>();
        /// <summary>
        /// Values captured in OnAppearing before any edit; the save branches compare against them
        /// to find rows that still carry the old name.
        /// </summary>
        int old_article_ID;
        string old_article_name;
        string old_article_nomcat;
        string old_article_unit;
        /// <summary>
        /// Name of the shopping list chosen in pickerListeAchats; on save, only that list's
        /// ArtPanier row is marked as a favourite.
        /// </summary>
        string liste_fav;
        /// <summary>
        /// The note typed for a new article, kept aside while the article and its new ArtPanier
        /// rows are saved without it, then copied onto those rows.
        /// </summary>
        string noteArtPanier;
        public string[] pickerListCat;
        public string[] imageLocation = new string[2];

        public static byte[] ImageByte;
        private Stream productStream;

        //Models
        ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        //Corresponding Viewmodels
        ReadAllParametreList dbparametre = new ReadAllParametreList();
        /// <summary>
        /// First Parametre row read in OnAppearing, or null when the table is empty; save reads its
        /// Language to choose the default unit.
        /// </summary>
        Parametre parametres;
        public ArticleEntry()
        {
            InitializeComponent();

            // The page starts with an empty Article, which the caller may replace with an existing
            // one before the page appears.
            BindingContext = viewModel = new Article();

            imageLocation[0] = Resx.AppResources.ArticleEntry_SL00;
            imageLocation[1] = Resx.AppResources.ArticleEntry_SL09;

            // Clearing App.productByte matters because OnAppearing shows that picture for an
            // article without an image; without this, a photo left by an earlier page would
            // appear.
            App.ArticleName = null;
            App.productByte = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A calling page can set App.nameBlocked to stop edits to the name; OnDisappearing
            // clears the flag, so it holds for one showing of the page.
            if (App.nameBlocked)
            {
                name.IsEnabled = false;
            }
            // When the first read of the settings fails, the UI thread is blocked for two seconds
            // and the read is tried once more; a second failure is not caught.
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
                parametres = DB_ParametreList[0];
            }

            // When the page is opened to add an article, the delete button is taken off the
            // toolbar because there is nothing stored to delete.
            if (App.AddArticle)
            {
                ToolbarItems.Remove(btnDelete);
            }

            _article = (Article)BindingContext;
            // The ID taken here decides the save branch: 0 means a new article, any other value
            // means an edit of a stored one.
            old_article_ID = _article.ID;

            if (_article.ID == 0)
            {
                name.Focus();
            }
            old_article_name = _article.Name;
            old_article_nomcat = _article.NomCat;
            old_article_unit = _article.UniteMesure;

            // The category title is chosen in order. A title already set to a real category, as
            // when the page reappears after the gallery or popup, wins and is written back to the
            // article. Next comes the article's own category. Last, for a new article, the filter
            // of the page that opened this one applies.
            if (pickerCat.Title != null & pickerCat.Title != Resx.AppResources.ArticleEntry_SL01)
            {
                _article.NomCat = pickerCat.Title;
                pickerCat.TitleColor = Color.Black;
            }
            else if (_article.NomCat != null)
            {
                pickerCat.Title = _article.NomCat;
                pickerCat.SelectedItem = _article.NomCat;
                pickerCat.TitleColor = Color.Black;
            }
            else if (App.creation_Page == "Article")
            {
                // An empty filter or one of the listed "all" values leaves the placeholder in
                // grey; any other value, for example a filter of "Fruits", preselects that
                // category and counts as chosen for save.
                switch (App.ArticleCatFilter)
                {
                    case "":
                        pickerCat.Title = Resx.AppResources.ArticleEntry_SL01;
                        pickerCat.TitleColor = Color.Gray;
                        break;
                    case "Tout":
                        pickerCat.Title = Resx.AppResources.ArticleEntry_SL01;
                        pickerCat.TitleColor = Color.Gray;
                        break;
                    case "All":
                        pickerCat.Title = Resx.AppResources.ArticleEntry_SL01;
                        pickerCat.TitleColor = Color.Gray;
                        break;
                    case "Tutto":
                        pickerCat.Title = Resx.AppResources.ArticleEntry_SL01;
                        pickerCat.TitleColor = Color.Gray;
                        break;
                    default:
                        pickerCat.Title = App.ArticleCatFilter;
                        pickerCat.TitleColor = Color.Black;
                        old_article_nomcat = App.ArticleCatFilter;
                        _article.NomCat = App.ArticleCatFilter;
                        break;
                }

            }
            else if (App.creation_Page == "ArtPanier")
            {
                // Same rule as above, but using the category filter of the shopping-list page.
                switch (App.AchatCatFilter)
                {
                    case "":
                        pickerCat.Title = Resx.AppResources.ArticleEntry_SL01;
                        pickerCat.TitleColor = Color.Gray;
                        break;
                    case "Tout":
                        pickerCat.Title = Resx.AppResources.ArticleEntry_SL01;
                        pickerCat.TitleColor = Color.Gray;
                        break;
                    case "All":
                        pickerCat.Title = Resx.AppResources.ArticleEntry_SL01;
                        pickerCat.TitleColor = Color.Gray;
                        break;
                    case "Tutto":
                        pickerCat.Title = Resx.AppResources.ArticleEntry_SL01;
                        pickerCat.TitleColor = Color.Gray;
                        break;
                    default:
                        pickerCat.Title = App.AchatCatFilter;
                        pickerCat.TitleColor = Color.Black;
                        old_article_nomcat = App.AchatCatFilter;
                        _article.NomCat = App.AchatCatFilter;
                        break;
                }
            }

            // Units follow the same order as categories, without a filter step: a title already
            // set, then the article's unit, else the grey placeholder.
            if (pickerUnit.Title != null & pickerUnit.Title != Resx.AppResources.ArticleEntry_SL02)
            {
                _article.UniteMesure = pickerUnit.Title;
                pickerUnit.TitleColor = Color.Black;
            }
            else if (_article.UniteMesure != null)
            {
                pickerUnit.Title = _article.UniteMesure;
                pickerUnit.SelectedItem = _article.UniteMesure;
                pickerUnit.TitleColor = Color.Black;
            }
            else
            {
                pickerUnit.Title = Resx.AppResources.ArticleEntry_SL02;
                pickerUnit.TitleColor = Color.Gray;
            }

            // Only the colour is restored here; the chosen list itself lives in liste_fav.
            if (pickerListeAchats.Title != null & pickerListeAchats.Title != Resx.AppResources.ArticleEntry_SL03)
            {
                pickerListeAchats.TitleColor = Color.Black;
            }


            ReadAllCategorieList readSessionsInformation = new ReadAllCategorieList();
            ReadAllCategotriList readSessionsInformation1 = new ReadAllCategotriList();
            DB_CategorieList = readSessionsInformation.GetAllCategorie();
            // The Categotri rows loaded here are the ones btnSave_Clicked uses for list ordering
            // and activation in its edit branches; only the new-article branch reloads them.
            DB_CategotriList = readSessionsInformation1.GetAllCategotri();
            // The three pickers are filled with names sorted alphabetically, so they show
            // categories, units and lists in name order.
            DB_CategorieList_Sorted = DB_CategorieList.OrderBy(i => i.NomCat).ToList();
            string[] pickerListCat;
            List<string> pickList = new List<string>();
            foreach (var item in DB_CategorieList_Sorted)
            {
                var cat = item.NomCat;
                pickList.Add(cat);
            }
            pickerListCat = pickList.ToArray();
            pickerCat.ItemsSource = pickerListCat;


            ReadAllUnitList readUnit = new ReadAllUnitList();
            DB_UnitList = readUnit.GetAllUnit();
            DB_UnitList_Sorted = DB_UnitList.OrderBy(i => i.UniteMesure).ToList();
            List<string> pickListUnit = new List<string>();
            foreach (var item in DB_UnitList_Sorted)
            {
                var cat = item.UniteMesure;
                pickListUnit.Add(cat);
            }
            pickerUnit.ItemsSource = pickListUnit;


            ReadAllListeAchatsList readListeAchats = new ReadAllListeAchatsList();
            DB_ListeAchatsList = readListeAchats.GetAllListeAchats();
            DB_ListeAchatsList_Sorted = DB_ListeAchatsList.OrderBy(i => i.NomListe).ToList();
            List<string> pickListAchats = new List<string>();
            foreach (var item in DB_ListeAchatsList_Sorted)
            {
                var cat = item.NomListe;
                pickListAchats.Add(cat);
            }
            pickerListeAchats.ItemsSource = pickListAchats;
            // Image choice: with a stored image, the full-size gallery pick (newImageByte) is
            // shown if there is one, else the stored bytes. After a gallery pick, ImageArt already
            // holds the resized copy, so the first case applies and the full-size picture is
            // shown.
            imageByte = _article.ImageArt;
            if (_article.ImageArt != null)
            {
                if (newImageByte != null)
                {
                    var stream1 = new MemoryStream(newImageByte);
                    ImageArticle.Source = ImageSource.FromStream(() => stream1);
                }
                else
                {
                    var stream1 = new MemoryStream(imageByte);
                    ImageArticle.Source = ImageSource.FromStream(() => stream1);
                }

            }
            else if (imageByte == null)
            {
                // With no stored image, a product picture left in App.productByte is shown;
                // otherwise the embedded default picture is loaded and also kept in imageByte, so
                // save stores it.
                if (App.productByte != null)
                {
                    var stream1 = new MemoryStream(App.productByte);
                    ImageArticle.Source = ImageSource.FromStream(() => stream1);
                }
                else
                {
                    imageByte = ImageDataFromResource("MemoCourses.Assets.Images.appareil_photo.png");
                    var stream1 = new MemoryStream(imageByte);
                    ImageArticle.Source = ImageSource.FromStream(() => stream1);
                }


            }
            else
            {
                var stream1 = new MemoryStream(imageByte);
                ImageArticle.Source = ImageSource.FromStream(() => stream1);
            }

            // AddArticle is cleared so the delete button stays in the toolbar if the page
            // reappears after a gallery pick or popup.
            App.AddArticle = false;
            imageGallery = false;
            imageInternet = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Releases the name lock that a calling page may have set, so the next opening of this
            // page starts unlocked.
            App.nameBlocked = false;
        }

        /// <summary>
        /// Deletes the article, then every Panier and ArtPanier row whose Name equals the article's
        /// name, because rows are linked to the article only by name.
        /// </summary>
        async void btnDelete_Clicked(object sender, EventArgs e) // Delete an article
        {
            // This local _article hides the field and reads the BindingContext again.
            var _article = (Article)BindingContext;
            await App.Database.DeleteArticleAsync(_article);

            //Delete all associated Paniers (Listes avec articles)
            ReadAllPanierList readPanier = new ReadAllPanierList();
            DB_PanierList = readPanier.GetAllPanier();
            foreach (Panier Paniers in DB_PanierList)
            {
                if (Paniers.Name == _article.Name)
                {
                    await App.Database.DeletePanierAsync(Paniers);
                }
            }

            //Delete all associated ArtPaniers (Articles du paniers)
            ReadAllArtPanierList readArtPanier = new ReadAllArtPanierList();
            DB_ArtPanierList = readArtPanier.GetAllArtPanier();
            foreach (ArtPanier ArtPaniers in DB_ArtPanierList)
            {
                if (ArtPaniers.Name == _article.Name)
                {
                    await App.Database.DeleteArtPanierAsync(ArtPaniers);
                }
            }
            // Resets the state the calling pages set before opening this page.
            App.AddArticle = false;
            App.createdFromListeAchats = "";
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Saves the article after two checks: the name must be non-empty (else alert SL08), and
        /// old_article_nomcat must be set, meaning a category was chosen, inherited from a filter
        /// or already stored (else alert SL05).
        /// </summary>
        async void btnSave_Clicked(object sender, EventArgs e) // Save an Article
        {
            activIndic.IsRunning = true;

            if (name.Text != null && name.Text != "")
            {
                if (_article.UniteMesure == null)
                {
                    // The default unit when none was chosen depends on the language setting:
                    // French when the setting is empty or FR, Italian for IT, otherwise the
                    // English word. parametres is set in OnAppearing only when a Parametre row
                    // exists; without one the French default is taken, as for an empty setting.
                    if (parametres == null || parametres.Language == "" | parametres.Language == "FR")
                    {
                        _article.UniteMesure = "pièce";
                    }
                    else if (parametres.Language == "IT")
                    {
                        _article.UniteMesure = "pezzo";
                    }
                    else
                    {
                        _article.UniteMesure = "piece";
                    }
                }
                // old_article_nomcat stands for "a category is chosen"; it is set by OnAppearing,
                // by the category picker and by the image button.
                if (old_article_nomcat != null)
                {
                    DatabaseHelperClass Db_Helper = new DatabaseHelperClass();

                    //Recovery of the default image
                    if (imageByte == null & newImageByte == null)
                    {
                        imageByte = ImageDataFromResource("MemoCourses.Assets.Images.appareil_photo.png");
                    }
                    if (newImageByte != null)
                    {
                        _article.ImageArt = resizedImageByte;
                    }
                    else
                    {
                        _article.ImageArt = imageByte;
                    }

                    Article article = new Article();
                    ReadAllArticleList readSessionsInformation = new ReadAllArticleList();
                    DB_ArticleList = readSessionsInformation.GetAllArticle();
                    // article is the stored article that already has the typed name, or null. The
                    // four branches below combine it with old_article_ID to tell apart edit
                    // without rename, new article, rename, and duplicate name.
                    article = DB_ArticleList.Where(x => x.Name == _article.Name).FirstOrDefault();
                    // Editing, and the typed name is in use. If it belongs to another ID the save
                    // is refused; if it belongs to this article, the name is unchanged, so the
                    // linked rows are found under the current name.
                    if (article != null & old_article_ID != 0)
                    {
                        //Interdit create a new article with name that already exist
                        if (_article.ID != article.ID)
                        {
                            await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.ArticleEntry_SL04, "OK");
                            activIndic.IsRunning = false;
                            return;
                        }


                        await App.Database.SaveArticleAsync(_article);

                        //Updates the associated PicklistItems (Paniers-Articles-Not-forAchats) --> Paniers with articles
                        //*********************************************************************************************

                        ReadAllPanierList readSessionsInformation1 = new ReadAllPanierList();
                        DB_PanierList = readSessionsInformation1.GetAllPanier();
                        DB_ArtPanierList = new ReadAllArtPanierList().GetAllArtPanier();
                        var ListPanier = DB_PanierList.Where(x => x.Name == _article.Name);
                        // Each Panier row of this article gets the new category, unit and note,
                        // and takes its category order from the Categotri row of its list, or
                        // keeps its old order when that list has no row for the category. The
                        // Categotri row, when found, is also set active.
                        foreach (var item in ListPanier)
                        {
                            var ArticleCat = DB_CategotriList.Where(x => x.NomListe == item.NomListe & x.NomCat == pickerCat.Title).FirstOrDefault();

                            if (ArticleCat != null)
                            {
                                //Recovery of the picklist category
                                ArticleCat.IsActive = true;
                                await App.Database.SaveCategotriAsync(ArticleCat);
                            }



                            item.Name = _article.Name;
                            item.NomCat = _article.NomCat;
                            item.OrdreCat = ArticleCat?.OrdreCat ?? item.OrdreCat;
                            item.UniteMesure = _article.UniteMesure;
                            item.Note = _article.Note;
                            await App.Database.SavePanierAsync(item);

                            //Updates the PicklistItems if new Category
                            //*****************************************
                            DB_PanierListNewCat.Add(item);


                            //Updates all PicklistItems that are "saved" in the Article (Panier object saved in Article or SubArticle)
                            //*******************************************************************************************************
                            var ArtPanierList = DB_ArtPanierList.Where(x => x.NomListe == item.NomListe & x.Name == _article.Name & x.IsFav == true);
                            // The favourite ArtPanier rows of the same list are set active as
                            // well.
                            foreach (var ArtItem in ArtPanierList)
                            {
                                ArtItem.IsActive = true;
                                await App.Database.SaveArtPanierAsync(ArtItem);
                            }
                        }




                        //Updates the associated PicklistItems (Paniers-Articles-With-name-AND-included-in-Favorites) --> Paniers without articles prices
                        //************************************************************************************************************************

                        var ArtPanierListFav = DB_ArtPanierList.Where(x => x.Name == _article.Name & x.IsFav == true);
                        foreach (var ArtItem in ArtPanierListFav)
                        {
                            var ArticleCat = DB_CategotriList.Where(x => x.NomListe == ArtItem.NomListe & x.NomCat == pickerCat.Title).FirstOrDefault();
                            if (ArticleCat != null)
                            {
                                ArticleCat.IsActive = true;
                                await App.Database.SaveCategotriAsync(ArticleCat);
                            }
                        }


                        //Updates all PicklistItems (Paniers-Articles-With-NOT-name-AND-Old-name) --> Paniers without prices
                        //**********************************************************************************************
                        ReadAllArtPanierList readSessionsInformation2 = new ReadAllArtPanierList();
                        // ArtPanier rows are read again so the next loops see the rows just saved.
                        DB_ArtPanierList = readSessionsInformation2.GetAllArtPanier();
                        // Every ArtPanier row under the name captured at appearance gets the new
                        // category, unit and note, with the order taken as for Panier rows above.
                        var ArtPanierList1 = DB_ArtPanierList.Where(x => x.Name == old_article_name);
                        foreach (var ArtItem in ArtPanierList1)
                        {
                            var ArticleCat = DB_CategotriList.Where(x => x.NomListe == ArtItem.NomListe & x.NomCat == pickerCat.Title).FirstOrDefault();
                            ArtItem.NomCat = _article.NomCat;
                            ArtItem.OrdreCat = ArticleCat?.OrdreCat ?? ArtItem.OrdreCat;
                            ArtItem.UniteMesure = _article.UniteMesure;
                            ArtItem.Note = _article.Note;
                            await App.Database.SaveArtPanierAsync(ArtItem);
                        }


                        //Updates all PicklistItems (ArtPaniers-Articles-With-name-AND-included-in-Favorites) from Article Entry
                        //*****************************************************************************************************

                        var ArtPanierListFav1 = DB_ArtPanierList.Where(x => x.Name == _article.Name & x.IsFav == true);
                        // Favourite rows are updated again and activated when their new category
                        // matches that of any Panier row updated in this save, as gathered in
                        // DB_PanierListNewCat.
                        foreach (var ArtItem in ArtPanierListFav1)
                        {
                            var ArticleCat = DB_CategotriList.Where(x => x.NomListe == ArtItem.NomListe & x.NomCat == pickerCat.Title).FirstOrDefault();
                            if (ArticleCat != null)
                            {
                                ArticleCat.IsActive = true;
                                await App.Database.SaveCategotriAsync(ArticleCat);
                            }
                            ArtItem.Name = _article.Name;
                            ArtItem.NomCat = _article.NomCat;
                            ArtItem.OrdreCat = ArticleCat?.OrdreCat ?? ArtItem.OrdreCat;
                            ArtItem.UniteMesure = _article.UniteMesure;
                            ArtItem.Note = _article.Note;
                            if (DB_PanierListNewCat.Where(x => x.NomCat == ArtItem.NomCat).FirstOrDefault() != null)
                                ArtItem.IsActive = true;
                            await App.Database.SaveArtPanierAsync(ArtItem);
                        }


                        //We look if PicklistItems are in Favorites, and who are not in the picklistcategory
                        //**********************************************************************************

                        var ArtPanierListNewCat = DB_ArtPanierList.Where(x => x.NomCat == _article.NomCat);
                        foreach (var item in ArtPanierListNewCat)
                        {
                            if (DB_CategotriList.Where(x => x.NomListe == item.NomListe & x.NomCat == _article.NomCat).FirstOrDefault()?.IsActive == true)
                            {
                                item.IsActive = true;
                                await App.Database.SaveArtPanierAsync(item);
                            }
                        }


                        App.createdFromListeAchats = "";
                        await Navigation.PopAsync();
                    }
                    else if (article == null & old_article_ID == 0)
                    {

                        // New article with a free name. When it was created from a shopping list,
                        // its own note is cleared before saving, and the typed note is kept for
                        // that list's row.
                        noteArtPanier = _article.Note;
                        if (App.createdFromListeAchats != "" & App.createdFromListeAchats != null)
                            _article.Note = null;
                        await App.Database.SaveArticleAsync(_article);

                        ReadAllListeAchatsList readListe = new ReadAllListeAchatsList();
                        DB_ListeAchatsList = readListe.GetAllListeAchats();

                        // Always true inside this branch, since the branch requires old_article_ID
                        // == 0.
                        if (old_article_ID == 0)
                        {


                            //Inclusion of items in the corresponding picklist item with value of 0.00 in the price

                            ReadAllCategotriList readListeCat = new ReadAllCategotriList();
                            DB_CategotriList = readListeCat.GetAllCategotri();

                            // One ArtPanier row is inserted per shopping list, with zero price and
                            // quantity and not yet bought. When a list has no Categotri row for
                            // the category, the order and activity left from the last list that
                            // matched are used, or 1 and true if none has matched yet.
                            int ordreCat = 1;
                            bool activitycat = true;
                            float achat_cost = 0;
                            float achat_pricePond = 0;
                            float achat_qte = 0;
                            bool achat_flagAchete = false;
                            bool achat_status = false;
                            bool achat_obligatoire = false;
                            bool achat_IsFav;
                            if (liste_fav != null) achat_IsFav = true; else achat_IsFav = false;
                            string achat_BarCode;
                            achat_BarCode = App.colorChkBox; //CheckBox color
                            _article.Note = null; //We don't want a note



                            foreach (var item in DB_ListeAchatsList)
                            {
                                var itemCat = DB_CategotriList.Where(x => x.NomListe == item.NomListe & x.NomCat == _article.NomCat).FirstOrDefault();
                                if (itemCat != null)
                                {
                                    ordreCat = itemCat.OrdreCat;
                                    activitycat = itemCat.IsActive;
                                }

                                // Only the row of the list chosen in pickerListeAchats is a
                                // favourite; with no list chosen, no row is.
                                if (liste_fav != null)
                                {
                                    if (item.NomListe == liste_fav)
                                        achat_IsFav = true;
                                    else
                                        achat_IsFav = false;
                                }
                                else
                                    achat_IsFav = false;

                                Db_Helper.Insert(new ArtPanier(item.NomListe, _article.Name, _article.NomCat, ordreCat, _article.UniteMesure, achat_pricePond, achat_qte, achat_flagAchete, achat_status, _article.Note, achat_cost, achat_obligatoire, achat_IsFav, activitycat, achat_BarCode));

                            }

                            //Updates the Note of the Article if the article has been created via the scan

                            ReadAllArtPanierList readArtPanier = new ReadAllArtPanierList();
                            DB_ArtPanierList = readArtPanier.GetAllArtPanier();

                            // Created from a list: the note goes to that list's row only; created
                            // from the catalogue ("" or null): to every list's row.
                            if (App.createdFromListeAchats != "" & App.createdFromListeAchats != null)
                            {
                                var Articlescan = DB_ArtPanierList.Where(x => x.Name == _article.Name & x.NomListe == App.createdFromListeAchats).FirstOrDefault();
                                if (Articlescan != null)
                                {
                                    Articlescan.Note = noteArtPanier;
                                    await App.Database.SaveArtPanierAsync(Articlescan);
                                }
                            }
                            else
                            {
                                var Articlescan = DB_ArtPanierList.Where(x => x.Name == _article.Name);
                                if (Articlescan != null)
                                {
                                    foreach (var article1 in Articlescan)
                                    {
                                        article1.Note = noteArtPanier;
                                        await App.Database.SaveArtPanierAsync(article1);
                                    }
                                }
                            }

                            App.AddArticle = false;
                        }
                        // Cleared before leaving so the next article opened from the catalogue
                        // does not inherit this list.
                        App.createdFromListeAchats = "";
                        await Navigation.PopAsync();
                    }
                    else if (article == null & old_article_ID != 0)
                    {
                        App.ArticleName = _article.Name;
                        //Save the Article
                        await App.Database.SaveArticleAsync(_article);

                        //Update associated Paniers (Listes d'achats with articles)
                        ReadAllPanierList readPanier = new ReadAllPanierList();
                        DB_PanierList = readPanier.GetAllPanier();
                        // Order comes from the Categotri row matching the row's list and the new
                        // category, falling back to the row's old order.
                        foreach (Panier Paniers in DB_PanierList)
                        {
                            if (Paniers.Name == old_article_name)
                            {
                                Paniers.Name = _article.Name;
                                Paniers.NomCat = _article.NomCat;
                                Paniers.OrdreCat = DB_CategotriList.Where(x => x.NomListe == Paniers.NomListe & x.NomCat == _article.NomCat).FirstOrDefault()?.OrdreCat ?? Paniers.OrdreCat;
                                Paniers.UniteMesure = _article.UniteMesure;
                                Paniers.Note = _article.Note;
                                await App.Database.SavePanierAsync(Paniers);
                            }
                        }

                        //Update associated ArtPaniers (Articles de la liste d'achats)
                        ReadAllArtPanierList readArtPanier = new ReadAllArtPanierList();
                        DB_ArtPanierList = readArtPanier.GetAllArtPanier();
                        foreach (ArtPanier ArtPaniers in DB_ArtPanierList)
                        {
                            if (ArtPaniers.Name == old_article_name)
                            {
                                ArtPaniers.Name = _article.Name;
                                ArtPaniers.NomCat = _article.NomCat;
                                ArtPaniers.OrdreCat = DB_CategotriList.Where(x => x.NomListe == ArtPaniers.NomListe & x.NomCat == _article.NomCat).FirstOrDefault()?.OrdreCat ?? ArtPaniers.OrdreCat;
                                ArtPaniers.UniteMesure = _article.UniteMesure;
                                ArtPaniers.Note = _article.Note;
                                // A rename also marks the chosen list's row as a favourite, but
                                // never clears the mark on other lists.
                                if (liste_fav != null)
                                {
                                    if (ArtPaniers.NomListe == liste_fav)
                                        ArtPaniers.IsFav = true;
                                }
                                await App.Database.SaveArtPanierAsync(ArtPaniers);
                            }
                        }


                        // When the page was reached through a search, the saved article is handed
                        // back in App.ArticleMem.
                        if (App.ArticleSearched)
                        {
                            App.ArticleMem = _article;
                        }
                        App.createdFromListeAchats = "";
                        activIndic.IsRunning = false;
                        await Navigation.PopAsync();
                    }
                    else if (article != null & old_article_ID == 0)
                    {
                        await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.ArticleEntry_SL04, "OK");
                    }
                }
                else
                {

                    await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.ArticleEntry_SL05, "OK");
                }
            }
            else
            {
                await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.ArticleEntry_SL08, "OK");
            }
            // Reached by every path except the refused-duplicate return, so the indicator is
            // stopped and the list origin is cleared even when the page stays open.
            App.createdFromListeAchats = "";
            activIndic.IsRunning = false;
        }

        /// <summary>
        /// Reads an embedded resource of this assembly into a byte array sized from the stream
        /// length; returns null when no resource has that name.
        /// </summary>
        public byte[] ImageDataFromResource(string r)
        {
            var assembly = typeof(ArticleEntry).GetTypeInfo().Assembly;
            byte[] bytesArray = null;
            using (var stream = assembly.GetManifestResourceStream(r))
            {
                if (stream != null)
                {
                    var length = stream.Length;
                    bytesArray = new byte[length];
                    stream.Read(bytesArray, 0, (int)length);

                }
            }
            return bytesArray;
        }





        /// <summary>
        /// _article is only set in OnAppearing; until then, and when the selection is cleared,
        /// changes are ignored. The picker title is set to the choice so that OnAppearing keeps it
        /// when the page reappears.
        /// </summary>
        private void pickerUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            string item = (string)pickerUnit.SelectedItem;
            if (_article != null & pickerUnit.SelectedItem != null)
            {
                pickerUnit.Title = item;
                _article.UniteMesure = item;
            }
        }
        /// <summary>
        /// Besides the article's category, this sets old_article_nomcat, which is what
        /// btnSave_Clicked checks to know a category was chosen.
        /// </summary>
        private void pickerCat_SelectedIndexChanged(object sender, EventArgs e)
        {
            string item = (string)pickerCat.SelectedItem;
            if (_article != null & pickerCat.SelectedItem != null)
            {
                pickerCat.Title = item;
                _article.NomCat = item;
                old_article_nomcat = item;
            }
        }

        /// <summary>
        /// The selection is kept only in liste_fav and the title; the article itself is not
        /// changed.
        /// </summary>
        private void pickerListeAchats_SelectedIndexChanged(object sender, EventArgs e)
        {
            string item = (string)pickerListeAchats.SelectedItem;
            if (_article != null & pickerListeAchats.SelectedItem != null)
            {
                pickerListeAchats.Title = item;
                liste_fav = item;
            }
        }

        /// <summary>
        /// Copies the whole stream into newImageByte; once that field is set, save stores the
        /// resized image and OnAppearing shows this full-size one.
        /// </summary>
        private void ConvertStreamToByteArray(Stream stream)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                newImageByte = memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Needs a name first (alert SL06), then a confirmation. Picker titles are saved into the
        /// old_* fields so the category and unit survive the reappearance of the page after the
        /// gallery closes.
        /// </summary>
        async void btnModifImage_Clicked(object sender, EventArgs e)
        {
            imageChanged = true;

            if (name.Text == null | name.Text == "")
            {
                await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.ArticleEntry_SL06, "OK");
            }
            else if (await DisplayAlert("Modification de l'image", "Copie depuis la galerie", "OK", Resx.AppResources.Annuler))
            {
                imageGallery = true;
                old_article_nomcat = pickerCat.Title;
                old_article_unit = pickerUnit.Title;
                try
                {
                    var photo = await MediaPicker.PickPhotoAsync(new MediaPickerOptions
                    {
                        Title = "Choise the product photo"
                    });
                    using Stream stream = await photo.OpenReadAsync();
                    ConvertStreamToByteArray(stream);
                    // App.productByte gets the full-size photo as well, which OnAppearing shows
                    // for an article without a stored image.
                    App.productByte = newImageByte;

                    // The stored copy is scaled to 250x250, while the page shows the full-size
                    // bytes.
                    resizedImageByte = await ImageResizer.ResizeImage(newImageByte, 250, 250);

                    productStream = new MemoryStream(newImageByte);
                    ImageArticle.Source = ImageSource.FromStream(() => productStream);
                    _article.ImageArt = resizedImageByte;
                }
                catch
                {
                    // Any failure while picking, reading or resizing lands here and resets both
                    // flags; fields already set before the failure keep their new values.
                    imageGallery = false;
                    imageChanged = false;
                }
            }
        } //Newimage from gallery








        /// <summary>
        /// Opens the popup bound to the same Article object, so changes made there are seen by this
        /// page and by save.
        /// </summary>
        async void btnPopupImage_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopupArticlePage
            {
                BindingContext = _article
            }, true);
        }

        /// <summary>
        /// Copies the stream, scales it to 400x400 and shows the result; the scaled bytes are only
        /// displayed, not stored in any field.
        /// </summary>
        protected async void ResizeImage(Stream stream)
        {
            byte[] imageData;
            byte[] imageData1;

            using (MemoryStream mem = new MemoryStream())
            {
                stream.CopyTo(mem);
                imageData = mem.ToArray();
            }

            imageData1 = await ImageResizer.ResizeImage(imageData, 400, 400);

            var stream1 = new MemoryStream(imageData1);
            ImageArticle.Source = ImageSource.FromStream(() => stream1);
        }

    }
}
