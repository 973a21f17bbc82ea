/*
 * Page code for the list of shopping lists: it upgrades the database schema and lets the user
 * create, copy, rename, delete and sort lists, open a list's pages, and give each list a logo
 * photo. A list's name (NomListe) is the key that ties its Panier, ArtPanier and Categotri rows to
 * it, so every handler that creates, copies, renames or deletes a list also writes those rows,
 * reading each table fresh before it does. majDB adds missing columns, creates HistPrix when it is
 * absent, and sets the checkbox colour from the wallpaper. Shared fields carry state between
 * steps: parametres holds the settings, and ImageByte passes a picked photo from the conversion to
 * the resize.
 */
using System;
using System.Collections.Generic;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Xamarin.Forms;
using SQLite;
using Xamarin.Essentials;
using System.Linq;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using MemoCourses.Resx;

using System.Reflection;
using MemoCourses.Helpers;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.IO;

namespace MemoCourses.Views
{
    public partial class ListeAchatsPage : ContentPage
    {
        /// <summary>
        /// Loaded collections kept as fields; the handlers refill DB_ListeAchatsList,
        /// DB_PanierList, DB_ArtPanierList and DB_CategotriList from the database before using
        /// them, so their contents are only as fresh as the last handler that refilled them.
        /// </summary>
        ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        ReadAllParametreList dbparametre = new ReadAllParametreList();

        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();

        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();
        ObservableCollection<Categotri> DB_CategotriList = new ObservableCollection<Categotri>();

        /// <summary>
        /// parametres is dereferenced by majDB (its wallpaper name) and by ListeAchatsAdded_Clicked
        /// (its logo visibility), so it must hold the loaded settings before either runs.
        /// </summary>
        Parametre parametres;
        ListeAchats newlisteachats;
        HistPaniers newhistpaniers;
        /// <summary>
        /// imageName and colorChkBox are working values of majDB: the wallpaper file name, and the
        /// hex colour derived from it that is handed to the checkbox colour helpers.
        /// </summary>
        string imageName;
        string colorChkBox;
        bool trialpha;
        private float total_Listes;
        /// <summary>
        /// total_Paniers is the value Save_TotalCart writes into the cart history.
        /// </summary>
        private float total_Paniers;
        /// <summary>
        /// ImageByte holds the raw bytes of the last picked photo and resizedImageByte its resized
        /// version; they carry data from ConvertStreamToByteArray to the resize and then to
        /// ListeAchats.ImageShop.
        /// </summary>
        public byte[] ImageByte;
        public byte[] resizedImageByte;

        /// <summary>
        /// Brings the database schema to the shape the models use, with one try block per table, so
        /// a failure on one table shows its own alert and the later tables are still processed.
        /// Missing columns are added with ALTER TABLE, HistPrix is created when absent, and the
        /// checkbox colour is passed to the helpers for Panier and ArtPanier. A column that already
        /// exists is skipped, so running this again adds nothing twice.
        /// </summary>
        private async void majDB()
        {
            DatabaseHelperClass Db_Helper = new DatabaseHelperClass();

            // WallpaperName is read before any try block, so parametres must already be set. A
            // null name falls back to wallpapers_2.png, which maps to #455F60 below.
            imageName = parametres.WallpaperName;

            if (imageName == null)
            {
                imageName = "wallpapers_2.png";
            }

            try
            {
                using (SQLiteConnection con = new SQLiteConnection(App.DB_PATH))
                {

                    ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>(con.Table<Parametre>().ToList());

                    // GetTableInfo lists the table's columns, and an empty result means the table
                    // does not exist; the Count > 0 test in each check therefore leaves a missing
                    // table alone instead of altering it. tableInfo is read once, before any
                    // column is added, which is enough because each check looks for a different
                    // column.
                    var tableInfo = con.GetTableInfo("Parametre");

                    // Each missing column is appended with ALTER TABLE, and existing rows read
                    // NULL in it until they are saved with a value.
                    bool columnExists = tableInfo.Any(x => x.Name.Equals("NameTextSize"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE Parametre ADD COLUMN NameTextSize string;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("TriAlpha"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE Parametre ADD COLUMN TriAlpha bool;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("SortCat"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE Parametre ADD COLUMN SortCat string;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("SortCatFav"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE Parametre ADD COLUMN SortCatFav string;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("SortCatListFav"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE Parametre ADD COLUMN SortCatListFav string;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("EmptyCartConfirm"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE Parametre ADD COLUMN EmptyCartConfirm bool;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("LogoIsVisible"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE Parametre ADD COLUMN LogoIsVisible bool;");
                }
            }
            catch
            {
                // Any exception from this table's checks lands here. Columns added before the
                // failure stay added, and the remaining checks for this table wait for the next
                // run.
                await DisplayAlert("Attention", "Problème de mise à jour de la table Parametre, veuillez fermer et redémarrer Memo Courses", "OK");
            }
            try
            {
                using (SQLiteConnection cnx = new SQLiteConnection(App.DB_PATH))
                {
                    ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>(cnx.Table<Panier>().ToList());

                    var tableInfo = cnx.GetTableInfo("Panier");

                    bool columnExists = tableInfo.Any(x => x.Name.Equals("NameFontSize"));
                    if (tableInfo.Count > 0 && !columnExists)
                        cnx.Execute("ALTER TABLE Panier ADD COLUMN NameFontSize double;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("Prix"));
                    if (tableInfo.Count > 0 && !columnExists)
                        cnx.Execute("ALTER TABLE Panier ADD COLUMN Prix float;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("TotalArt"));
                    if (tableInfo.Count > 0 && !columnExists)
                        cnx.Execute("ALTER TABLE Panier ADD COLUMN TotalArt float;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("TotalVisible"));
                    if (tableInfo.Count > 0 && !columnExists)
                        cnx.Execute("ALTER TABLE Panier ADD COLUMN TotalVisible bool;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("IsMoved"));
                    if (tableInfo.Count > 0 && !columnExists)
                        cnx.Execute("ALTER TABLE Panier ADD COLUMN IsMoved bool;");

                    // Only when the ColorChkBox column is new, the colour for the wallpaper is
                    // computed and passed to Db_Helper.ChangeColorChkBoxPanier right after the
                    // column is added.
                    columnExists = tableInfo.Any(x => x.Name.Equals("ColorChkBox"));
                    if (tableInfo.Count > 0 && !columnExists)
                    {
                        cnx.Execute("ALTER TABLE Panier ADD COLUMN ColorChkBox string;");

                        // Example: wallpapers_3.png gives #09506B. A null name already became
                        // wallpapers_2.png, and any name not listed, such as wallpapers_5.png,
                        // takes the default #455F60, the same colour as wallpapers_2.png.
                        switch (imageName)
                        {
                            case "wallpapers_2.png":
                                colorChkBox = "#455F60";
                                break;
                            case "wallpapers_3.png":
                                colorChkBox = "#09506B";
                                break;
                            case "wallpapers_4.png":
                                colorChkBox = "#725702";
                                break;
                            case "wallpapers_6.png":
                                colorChkBox = "#424242";
                                break;
                            default:
                                colorChkBox = "#455F60";
                                break;
                        }
                        Db_Helper.ChangeColorChkBoxPanier(colorChkBox);
                    }


                    // The same mapping then runs on every call, whether or not the column was just
                    // added, so ChangeColorChkBoxPanier gets the wallpaper's colour each time
                    // majDB runs; after a new column it is called twice with the same value.
                    switch (imageName)
                    {
                        case "wallpapers_2.png":
                            colorChkBox = "#455F60";
                            break;
                        case "wallpapers_3.png":
                            colorChkBox = "#09506B";
                            break;
                        case "wallpapers_4.png":
                            colorChkBox = "#725702";
                            break;
                        case "wallpapers_6.png":
                            colorChkBox = "#424242";
                            break;
                        default:
                            colorChkBox = "#455F60";
                            break;
                    }
                    Db_Helper.ChangeColorChkBoxPanier(colorChkBox);

                }
            }
            catch
            {
                await DisplayAlert("Attention", "Problème de mise à jour de la table Panier, veuillez fermer et redémarrer Memo Courses", "OK");
            }
            try
            {
                using (SQLiteConnection con = new SQLiteConnection(App.DB_PATH))
                {
                    ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>(con.Table<ArtPanier>().ToList());

                    var tableInfo = con.GetTableInfo("ArtPanier");

                    bool columnExists = tableInfo.Any(x => x.Name.Equals("Prix"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE ArtPanier ADD COLUMN Prix float;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("TotalArt"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE ArtPanier ADD COLUMN TotalArt float;");


                    columnExists = tableInfo.Any(x => x.Name.Equals("TotalVisible"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE ArtPanier ADD COLUMN TotalVisible bool;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("QteVisible"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE ArtPanier ADD COLUMN QteVisible bool;");

                    // ArtPanier follows the same pattern as Panier: the colour goes to
                    // ChangeColorChkBoxArtPanier once after a new column, and again on every run.
                    columnExists = tableInfo.Any(x => x.Name.Equals("ColorChkBox"));
                    if (tableInfo.Count > 0 && !columnExists)
                    {
                        con.Execute("ALTER TABLE ArtPanier ADD COLUMN ColorChkBox string;");

                        switch (imageName)
                        {
                            case "wallpapers_2.png":
                                colorChkBox = "#455F60";
                                break;
                            case "wallpapers_3.png":
                                colorChkBox = "#09506B";
                                break;
                            case "wallpapers_4.png":
                                colorChkBox = "#725702";
                                break;
                            case "wallpapers_6.png":
                                colorChkBox = "#424242";
                                break;
                            default:
                                colorChkBox = "#455F60";
                                break;
                        }
                        Db_Helper.ChangeColorChkBoxArtPanier(colorChkBox);
                    }


                    switch (imageName)
                    {
                        case "wallpapers_2.png":
                            colorChkBox = "#455F60";
                            break;
                        case "wallpapers_3.png":
                            colorChkBox = "#09506B";
                            break;
                        case "wallpapers_4.png":
                            colorChkBox = "#725702";
                            break;
                        case "wallpapers_6.png":
                            colorChkBox = "#424242";
                            break;
                        default:
                            colorChkBox = "#455F60";
                            break;
                    }
                    Db_Helper.ChangeColorChkBoxArtPanier(colorChkBox);

                }
            }
            catch
            {
                await DisplayAlert("Attention", "Problème de mise à jour de la table ArtPanier, veuillez fermer et redémarrer Memo Courses", "OK");
            }

            try
            {
                using (SQLiteConnection con = new SQLiteConnection(App.DB_PATH))
                {
                    var tableInfo = con.GetTableInfo("HistPrix");
                    // HistPrix is built whole with raw SQL rather than extended: when GetTableInfo
                    // returns no columns, the table is created with an autoincrement ID and the
                    // columns NomListe, Name, DateModif (bigint) and Prix.
                    if (tableInfo.Count() == 0)
                    {
                        con.Execute("CREATE TABLE HistPrix (ID integer NOT NULL, NomListe varchar, Name varchar, DateModif bigint, Prix float, PRIMARY KEY(ID AUTOINCREMENT))");
                    }
                }
            }
            catch
            {
                await DisplayAlert("Attention", "Problème de mise à jour de la database, veuillez fermer et redémarrer Memo Courses", "OK");
            }

            try
            {
                using (SQLiteConnection con = new SQLiteConnection(App.DB_PATH))
                {
                    ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>(con.Table<ListeAchats>().ToList());

                    var tableInfo = con.GetTableInfo("ListeAchats");

                    bool columnExists = tableInfo.Any(x => x.Name.Equals("TotalAchats"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE ListeAchats ADD COLUMN TotalAchats float;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("SeparateurV"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE ListeAchats ADD COLUMN SeparateurV bool;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("TotalLAV"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE ListeAchats ADD COLUMN TotalLAV bool;");

                    columnExists = tableInfo.Any(x => x.Name.Equals("DeviseV"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE ListeAchats ADD COLUMN DeviseV bool;");

                    // ImageShop and LogoColWidth are the values that btnImgShop_Clicked and
                    // ListeAchatsAdded_Clicked write on a list.
                    columnExists = tableInfo.Any(x => x.Name.Equals("ImageShop"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE ListeAchats ADD COLUMN ImageShop byte[];");


                    columnExists = tableInfo.Any(x => x.Name.Equals("LogoColWidth"));
                    if (tableInfo.Count > 0 && !columnExists)
                        con.Execute("ALTER TABLE ListeAchats ADD COLUMN LogoColWidth int;");

                }
            }
            catch
            {
                await DisplayAlert("Attention", "Problème de mise à jour de la table ListeAchats, veuillez fermer et redémarrer Memo Courses", "OK");
            }

        }


        /// <summary>
        /// Duplicates a list under a new name. The ListeAchats row, and each Panier, ArtPanier and
        /// Categotri row bearing the source name, are saved again with ID 0 and the new name, and
        /// then the whole main page is rebuilt.
        /// </summary>
        private async void menuItemCopyList_Clicked(object sender, System.EventArgs e)
        {
            var menuitem = sender as MenuItem;
            ListeAchats listeachats = menuitem.BindingContext as ListeAchats;
            // The source name is kept here because listeachats is the same object as
            // newlisteachats below, and it gets the new name before the child rows are searched.
            string listeachats_source = listeachats.NomListe;

            string result = await DisplayPromptAsync(AppResources.ListeAchatsPage_SL04, AppResources.ListeAchatsPage_SL05, "OK", "Cancel");

            string newlistname = result;

            // DisplayPromptAsync returns null when cancelled and an empty string when confirmed
            // blank; both end with the same warning, and nothing is copied.
            if (newlistname == "" || newlistname == null)
            {
                await DisplayAlert(AppResources.Attention, AppResources.ListeAchatsPage_SL06, "OK");
            }

            else
            {
                DB_ListeAchatsList = dblisteachats.GetAllListeAchats();

                // The name check is exact and case-sensitive: with a list called Maison, the name
                // maison is accepted as new.
                var dbnewlisteachats = (from x in DB_ListeAchatsList where x.NomListe == newlistname select x).FirstOrDefault();

                if (dbnewlisteachats != null)
                {
                    await DisplayAlert(AppResources.Attention, AppResources.ListeAchatsPage_SL07, "OK");
                }

                else
                {
                    actvIndic.IsRunning = true;

                    // No new object is built: the bound ListeAchats is changed in place, so its ID
                    // and name in memory now describe the copy.
                    newlisteachats = listeachats;

                    newlisteachats.ID = 0;
                    newlisteachats.NomListe = newlistname;
                    // OrdreListe puts the copy last: with 4 lists, the copy gets 5.
                    newlisteachats.OrdreListe = DB_ListeAchatsList.Count + 1;

                    await App.Database.SaveListeAchatsAsync(newlisteachats);

                    ReadAllPanierList dblistpanier = new ReadAllPanierList();
                    DB_PanierList = dblistpanier.GetAllPanier();

                    if (DB_PanierList.Count() != 0)
                    {
                        Panier panier = new Panier();
                        // The query is lazy and reads NomListe as it goes. Renaming each yielded
                        // row does not hide the rows that follow, because each row is tested
                        // before it is changed.
                        var listepanier_source = from x in DB_PanierList where x.NomListe == listeachats_source select x;

                        if (listepanier_source.Any())
                        {

                            // Each matching row takes the same reset as the list row, ID 0 and the
                            // new name, and is saved one at a time.
                            foreach (Panier p in listepanier_source)
                            {
                                panier = p;
                                panier.ID = 0;
                                panier.NomListe = newlisteachats.NomListe;
                                await App.Database.SavePanierAsync(panier);
                            }
                        }
                    }


                    ReadAllArtPanierList dblistartpanier = new ReadAllArtPanierList();
                    DB_ArtPanierList = dblistartpanier.GetAllArtPanier();

                    if (DB_ArtPanierList.Count() != 0)
                    {
                        ArtPanier artpanier = new ArtPanier();
                        var listeartpanier_source = from x in DB_ArtPanierList where x.NomListe == listeachats_source select x;

                        if (listeartpanier_source.Any())
                        {

                            foreach (ArtPanier ap in listeartpanier_source)
                            {
                                artpanier = ap;
                                artpanier.ID = 0;
                                artpanier.NomListe = newlisteachats.NomListe;
                                await App.Database.SaveArtPanierAsync(artpanier);
                            }
                        }
                    }

                    // Categotri rows are copied too, so the copy keeps the source list's category
                    // order and active flags.
                    ReadAllCategotriList dblistcat = new ReadAllCategotriList();
                    DB_CategotriList = dblistcat.GetAllCategotri();

                    if (DB_CategotriList.Count() != 0)
                    {
                        Categotri cat = new Categotri();
                        var listecat_source = from x in DB_CategotriList where x.NomListe == listeachats_source select x;

                        if (listecat_source.Any())
                        {

                            foreach (Categotri ca in listecat_source)
                            {
                                cat = ca;
                                cat.ID = 0;
                                cat.NomListe = newlisteachats.NomListe;
                                await App.Database.SaveCategotriAsync(cat);
                            }
                        }
                    }
                    actvIndic.IsRunning = false;

                    // The root page is swapped on the UI thread for a fresh MainPage, which drops
                    // the current navigation stack.
                    Application.Current.MainPage.Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = new MainPage();
                    });
                }
            }
        }


        /// <summary>
        /// Opens the tapped list with its two tabs (to buy, cart). The selection is cleared so the
        /// same list can be tapped again.
        /// </summary>
        private async void ListeAchatsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is ListeAchats listeachats)
            {
                ListeAchatsListView.SelectedItem = null;
                await Navigation.PushAsync(new PanierPage { BindingContext = listeachats });
            }
        }

        /// <summary>
        /// Creates a list under a name the user types, with the same name rules as the copy. The
        /// list gets one Categotri row per category and one ArtPanier row per article, as
        /// CategorieEntry and ArticleEntry give every list.
        /// </summary>
        private async void ListeAchatsAdded_Clicked(object sender, EventArgs e)
        {
            string newlistname = await DisplayPromptAsync(AppResources.ListeAchatsPage_SL01, AppResources.ListeAchatsPage_SL05, "OK", "Cancel");
            if (newlistname == "" || newlistname == null)
            {
                await DisplayAlert(AppResources.Attention, AppResources.ListeAchatsPage_SL06, "OK");
                return;
            }
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            if (DB_ListeAchatsList.Any(x => x.NomListe == newlistname))
            {
                await DisplayAlert(AppResources.Attention, AppResources.ListeAchatsPage_SL07, "OK");
                return;
            }
            actvIndic.IsRunning = true;
            // LogoColWidth reserves a logo column 55 wide only when the settings show logos, and
            // is 0 otherwise.
            newlisteachats = new ListeAchats
            {
                NomListe = newlistname,
                OrdreListe = DB_ListeAchatsList.Count + 1,
                LogoColWidth = parametres.LogoIsVisible ? 55 : 0
            };
            await App.Database.SaveListeAchatsAsync(newlisteachats);

            // The categories keep the order in which they were created, as CategorieEntry numbers
            // a new one after the others.
            int ordrecat = 1;
            // ordrecat counts from 1: three categories get 1, 2 and 3, each active and with Black
            // text.
            foreach (Categorie categorie in new ReadAllCategorieList().GetAllCategorie())
            {
                await App.Database.SaveCategotriAsync(new Categotri { NomListe = newlistname, NomCat = categorie.NomCat, OrdreCat = ordrecat++, IsActive = true, TxtColor = "Black" });
            }
            // The Categotri rows just saved are read back, so each article can take the OrdreCat
            // and IsActive of its category in this list.
            DB_CategotriList = new ReadAllCategotriList().GetAllCategotri();
            foreach (Article article in new ReadAllArticleList().GetAllArticle())
            {
                // An article whose NomCat has no Categotri row in this list falls back to order 1
                // and active, so it still gets an ArtPanier row.
                Categotri cat = DB_CategotriList.FirstOrDefault(x => x.NomListe == newlistname && x.NomCat == article.NomCat);
                // App.colorChkBox supplies the checkbox colour; the other values are passed as
                // zero, false or null.
                await App.Database.SaveArtPanierAsync(new ArtPanier(newlistname, article.Name, article.NomCat, cat?.OrdreCat ?? 1, article.UniteMesure, 0, 0, false, false, null, 0, false, false, cat?.IsActive ?? true, App.colorChkBox));
            }
            actvIndic.IsRunning = false;
            // OnAppearing is invoked directly once all rows are written, as at the end of the
            // rename and delete handlers.
            OnAppearing();
        }

        /// <summary>
        /// Renames a list. The name is the key of its Panier, ArtPanier and Categotri rows, so they
        /// take the new name too, as CategorieEntry does for a category.
        /// </summary>
        private async void menuItemModif_Clicked(object sender, EventArgs e)
        {
            ListeAchats listeachats = (sender as MenuItem).BindingContext as ListeAchats;
            string oldname = listeachats.NomListe;
            string newlistname = await DisplayPromptAsync(AppResources.Modifier, AppResources.ListeAchatsPage_SL02, "OK", "Cancel", initialValue: oldname);
            if (newlistname == "" || newlistname == null)
            {
                await DisplayAlert(AppResources.Attention, AppResources.ListeAchatsPage_SL06, "OK");
                return;
            }
            // An unchanged name returns without a message and without touching any row.
            if (newlistname == oldname)
                return;
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            // Changing only the case, Maison to maison, passes both checks and renames the list
            // and all its rows.
            if (DB_ListeAchatsList.Any(x => x.NomListe == newlistname))
            {
                await DisplayAlert(AppResources.Attention, AppResources.ListeAchatsPage_SL07, "OK");
                return;
            }
            // The list row is saved first, then the child rows of each table in turn. Each save
            // stands on its own, so an exception partway leaves the rows not yet reached under
            // oldname.
            listeachats.NomListe = newlistname;
            await App.Database.SaveListeAchatsAsync(listeachats);
            foreach (Panier panier in new ReadAllPanierList().GetAllPanier().Where(x => x.NomListe == oldname))
            {
                panier.NomListe = newlistname;
                await App.Database.SavePanierAsync(panier);
            }
            foreach (ArtPanier artpanier in new ReadAllArtPanierList().GetAllArtPanier().Where(x => x.NomListe == oldname))
            {
                artpanier.NomListe = newlistname;
                await App.Database.SaveArtPanierAsync(artpanier);
            }
            foreach (Categotri categotri in new ReadAllCategotriList().GetAllCategotri().Where(x => x.NomListe == oldname))
            {
                categotri.NomListe = newlistname;
                await App.Database.SaveCategotriAsync(categotri);
            }
            OnAppearing();
        }

        /// <summary>
        /// Deletes a list after confirmation, with its Panier, ArtPanier and Categotri rows.
        /// </summary>
        private async void menuItemDelete_Clicked(object sender, EventArgs e)
        {
            ListeAchats listeachats = (sender as MenuItem).BindingContext as ListeAchats;
            // The list is deleted only after Oui; Non returns with nothing removed.
            if (!await DisplayAlert(AppResources.Attention, AppResources.ListeAchatsPage_SL08, AppResources.Oui, AppResources.Non))
                return;
            await App.Database.DeleteListeAchatsAsync(listeachats);
            // listeachats keeps its name in memory after its row is deleted, so that name can
            // still select the child rows.
            foreach (Panier panier in new ReadAllPanierList().GetAllPanier().Where(x => x.NomListe == listeachats.NomListe))
                await App.Database.DeletePanierAsync(panier);
            foreach (ArtPanier artpanier in new ReadAllArtPanierList().GetAllArtPanier().Where(x => x.NomListe == listeachats.NomListe))
                await App.Database.DeleteArtPanierAsync(artpanier);
            foreach (Categotri categotri in new ReadAllCategotriList().GetAllCategotri().Where(x => x.NomListe == listeachats.NomListe))
                await App.Database.DeleteCategotriAsync(categotri);
            OnAppearing();
        }

        private async void menuItemChoixCat_Clicked(object sender, EventArgs e)
        {
            // Each of these three menu handlers pushes its page with the tapped list as
            // BindingContext.
            await Navigation.PushAsync(new CategorieChoixListPage { BindingContext = (sender as MenuItem).BindingContext as ListeAchats });
        }

        private async void menuItemTriCat_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CategorieTriListPage { BindingContext = (sender as MenuItem).BindingContext as ListeAchats });
        }

        private async void menuItemFavoris_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FavoriListPage { BindingContext = (sender as MenuItem).BindingContext as ListeAchats });
        }

        private async void ListeAchatsSort_Clicked(object sender, EventArgs e)
        {
            // ListeAchatTri is pushed without a BindingContext, so it is not tied to one list.
            await Navigation.PushAsync(new ListeAchatTri());
        }

        /// <summary>
        /// The popup empties the carts of every list, and can save the total and back up the
        /// database first.
        /// </summary>
        private async void ListeAchatsClearCart_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new PopUpEmptyCart());
        }

        private void OnEditSwipeItem_Invoked(object sender, EventArgs e)
        {
        }

        private void OnDeleteSwipeItem_Invoked(object sender, EventArgs e)
        {
        }


        private async void View_TotalCart(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PanierHistPage());
        }



        private async void Change_WallPapers(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ImagePage());
        }

        /// <summary>
        /// Replaces a list's logo. After OK, a photo is picked, read into ImageByte, resized into
        /// resizedImageByte, stored in the list's ImageShop and saved, and then the list view is
        /// bound again.
        /// </summary>
        private async void btnImgShop_Clicked(object sender, EventArgs e)
        {
            if (sender is ImageButton)
            {

                ImageButton pressed = sender as ImageButton;

                // The button's BindingContext is the list card it sits on; without a ListeAchats,
                // nothing happens and no message is shown.
                var item_btn = pressed.BindingContext as ListeAchats;


                if (item_btn != null)
                {

                    // Annuler returns false and ends the handler with no change.
                    bool result = await DisplayAlert(AppResources.ListeAchatsPage_SL09, AppResources.ListeAchatsPage_SL10, "OK", AppResources.Annuler);

                    if (result)
                    {
                        try
                        { 

                            FileResult file = await MediaPicker.PickPhotoAsync(new MediaPickerOptions
                            {
                                Title = "Choisissez une photo"
                            });

                            // If the picker is cancelled, file is null and nothing is saved.
                            if (file == null)
                            {
                                return;
                            }
                            // using var disposes the photo stream at the end of the try block,
                            // after its bytes have been copied.
                            using var stream = await file.OpenReadAsync();

                            // The conversion leaves its result in the ImageByte field rather than
                            // returning it, so the resize must come right after it.
                            ConvertStreamToByteArray(stream);

                            // The photo goes to ImageResizer with 50 by 50 as the target size, and
                            // the list stores the resized bytes, not the original photo.
                            resizedImageByte = await ImageResizer.ResizeImage(ImageByte, 50f, 50f);

                            if (e != null)
                            {
                                item_btn.ImageShop = resizedImageByte;
                            }


                            // The shown lists, with their totals, are bound again so the card
                            // shows the new logo, sorted with the page's current sort choice. That
                            // choice is alphabetical when trialpha is true, and the user's order
                            // (OrdreListe) otherwise.
                            await App.Database.SaveListeAchatsAsync(item_btn);

                            if (trialpha == true)
                            {
                                // DB_ListeAchatsList is the collection last loaded into the field;
                                // it is not read again here.
                                ListeAchatsListView.ItemsSource = DB_ListeAchatsList.OrderBy(i => i.NomListe);
                            }
                            else
                            {
                                ListeAchatsListView.ItemsSource = DB_ListeAchatsList.OrderBy(i => i.OrdreListe);

                            }
                        }
                        catch (Exception ex)
                        {
                            // An unreadable photo, a failed resize or a failed save stores no new
                            // logo, and the user is told why.
                            await DisplayAlert(AppResources.Attention, ex.Message, "OK");
                        }
                    }
                }
            }
            else
            {
                // Only ImageButton senders are handled; any other sender shows an error alert.
                await DisplayAlert("Error", "Sender is not an ImageButton", "OK");
            }
        }



        /// <summary>
        /// Adds one HistPaniers row stamped with the current local date and time and with the value
        /// total_Paniers holds at that moment.
        /// </summary>
        private async void Save_TotalCart(object sender, EventArgs e)
        {
            DateTime today = DateTime.Now;

            newhistpaniers = new HistPaniers();
            newhistpaniers.DateModif = today;
            newhistpaniers.TotalPaniers = total_Paniers;

            await App.Database.SaveHistPaniersAsync(newhistpaniers);
        }

        /// <summary>
        /// Copies from the stream's current position to its end into a MemoryStream, then stores
        /// the bytes in ImageByte, replacing the previous photo's bytes.
        /// </summary>
        private void ConvertStreamToByteArray(Stream stream)
        {

            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);

                ImageByte = memoryStream.ToArray();
            }

        }

        /// <summary>
        /// Reads an embedded resource of this page's assembly by its manifest name.
        /// GetManifestResourceStream returns null for an unknown name, and then the method returns
        /// null instead of throwing.
        /// </summary>
        public Byte[] ImageDataFromResource(string resource)
        {
            var assembly = GetType().GetTypeInfo().Assembly;

            byte[] buffer = null;

            using (Stream stream = assembly.GetManifestResourceStream(resource))
            {
                if (stream != null)
                {
                    // The buffer is sized from the stream length, which is cast to int for the
                    // count of the single Read call.
                    long length = stream.Length;
                    buffer = new byte[length];
                    stream.Read(buffer, 0, (int)length);
                }
            }
            return buffer;
        }
    }
}
