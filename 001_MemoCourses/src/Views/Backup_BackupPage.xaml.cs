/*
 * Backs up and restores the app's SQLite database file through Microsoft Graph, in the app folder
 * of the signed-in user's OneDrive, and handles sign-in and sign-out for that. OnAppearing reads
 * the first Parametre row and, from its language, sets the filter labels and App.DatabaseName. The
 * backup and restore handlers use App.DatabaseName as the remote file name. Backup reads the local
 * file into memory and uploads it. Restore checks that the remote item exists, downloads it over
 * the local file, brings each restored table up to the current schema by adding missing columns
 * and tables, recolours checkboxes from the wallpaper, and then replaces the main page.
 */
using MemoCourses.Models;
using MemoCourses.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace MemoCourses.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Backup_BackupPage : ContentPage
    {

        /// <summary>
        /// Captured once, when the page is built, from App.DatabaseName as it stands then.
        /// OnAppearing later changes App.DatabaseName but not this field, so the local file path
        /// below uses this value while the remote path uses App.DatabaseName.
        /// </summary>
        string dbName = App.DatabaseName;

        /// <summary>
        /// Each table has a list and a reader. The Panier and ArtPanier list fields start non-null,
        /// and the null checks after the wallpaper switch in the restore handler read these fields.
        /// </summary>
        ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        ReadAllParametreList dbparametre = new ReadAllParametreList();

        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ReadAllPanierList dbpanier = new ReadAllPanierList();

        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();
        ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();

        /// <summary>
        /// Set in OnAppearing from the first Parametre row, for the language.
        /// </summary>
        Parametre parametres;
        /// <summary>
        /// Set only by the account-deletion handler, just before the browser opens.
        /// </summary>
        Uri uri;
        /// <summary>
        /// Set during restore from the restored Parametre row, or set to the default name when that
        /// read fails.
        /// </summary>
        string imageName;
        /// <summary>
        /// Stays null until the wallpaper switch in the restore handler assigns a hex colour.
        /// </summary>
        string colorChkBox;

        /// <summary>
        /// Only builds the XAML controls. Data is loaded in OnAppearing, so it is read again each
        /// time the page is shown.
        /// </summary>
        public Backup_BackupPage()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Runs each time the page is shown, so App.DatabaseName is set from the stored language
        /// before the user can press backup or restore.
        /// </summary>
        protected override void OnAppearing()
        {

            // Only the first row is used. With no rows, parametres keeps its earlier value, which
            // is null the first time the page appears.
            DB_ParametreList = dbparametre.GetAllParametre();
            if (DB_ParametreList.Count() != 0) { parametres = DB_ParametreList[0]; }

            // The language code picks the filter label and the database file. Any code other than
            // FR or IT, null included (no Parametre row), falls to the English defaults.
            switch (parametres?.Language)
            {
                case "FR":
                    App.CatFilter = "Tout";
                    App.FavFilter = "Tout";
                    App.DatabaseName = "MemoCourses.db3";
                    break;
                case "IT":
                    App.CatFilter = "Tutto";
                    App.FavFilter = "Tutto";
                    App.DatabaseName = "MemoCourses_IT.db3";
                    break;
                default:
                    App.CatFilter = "All";
                    App.FavFilter = "All";
                    App.DatabaseName = "MemoCourses_EN.db3";
                    break;
            }

        }

        /// <summary>
        /// Shows the busy overlay, uploads the local database, then hides the overlay and reports
        /// success (SL01). On any exception from the upload it hides the overlay and reports
        /// failure (SL02) instead.
        /// </summary>
        async void btnBackup_Clicked(object sender, EventArgs e)
        {
            // The three overlay controls are shown together here and hidden together on each exit
            // path.
            actvIndic.IsRunning = true;
            fondAI.IsVisible = true;
            message.IsVisible = true;

            // The whole file is loaded into memory before the upload starts. Path.Combine with a
            // single argument returns it unchanged, so the path is LocalApplicationData joined
            // with dbName.
            Stream stream = new MemoryStream(File.ReadAllBytes(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), dbName))));

            try
            {
                // PutAsync on the item's content path sends the stream as the file body, under
                // App.DatabaseName in the app's OneDrive folder. The returned DriveItem is not
                // kept.
                await App.GraphClient.Me.Drive.Special.AppRoot.ItemWithPath(App.DatabaseName).Content.Request().PutAsync<Microsoft.Graph.DriveItem>(stream);

                actvIndic.IsRunning = false;
                fondAI.IsVisible = false;
                message.IsVisible = false;

                await DisplayAlert(MemoCourses.Resx.AppResources.Information, MemoCourses.Resx.AppResources.Backup_BackupPage_SL01, "OK");
            }
            catch
            {
                actvIndic.IsRunning = false;
                fondAI.IsVisible = false;
                message.IsVisible = false;
                await DisplayAlert(MemoCourses.Resx.AppResources.Attention, MemoCourses.Resx.AppResources.Backup_BackupPage_SL02, "OK");
            }
            
        }

        /// <summary>
        /// Asks for confirmation (SL03) and does nothing on No. On Yes, the steps run in this
        /// order: fetch metadata, download over the local file, upgrade the schema table by table,
        /// recolour, report SL05, then reset the main page. The first two steps end the handler on
        /// error. Each schema block reports its own error and lets the restore continue.
        /// </summary>
        async void btnRestore_Clicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert(MemoCourses.Resx.AppResources.Attention, MemoCourses.Resx.AppResources.Backup_BackupPage_SL03, MemoCourses.Resx.AppResources.Oui, MemoCourses.Resx.AppResources.Non);
            if (answer)
            {

                actvIndic.IsRunning = true;
                fondAI.IsVisible = true;
                message.IsVisible = true;

                // One helper instance serves every recolouring call, both in the schema blocks and
                // after the wallpaper switch.
                var dbHelper = new DatabaseHelperClass();

                Microsoft.Graph.DriveItem myItem = null;
                try
                {
                    // The metadata is fetched first so that a missing backup gives a message
                    // rather than a failed download. Any failure is reported (SL11) and ends the
                    // restore.
                    myItem = await App.GraphClient.Me.Drive.Special.AppRoot.ItemWithPath(App.DatabaseName).Request().GetAsync();
                    
                }
                catch (Exception)
                {
                    actvIndic.IsRunning = false;
                    fondAI.IsVisible = false;
                    message.IsVisible = false;
                    await DisplayAlert(MemoCourses.Resx.AppResources.Attention, MemoCourses.Resx.AppResources.Backup_BackupPage_SL11, "OK");
                    return;
                }

                Stream fileStream = null;
                try
                {
                    // A null item gets its own message (SL04) and ends the restore before any file
                    // is touched.
                    if (myItem != null)
                    {
                        fileStream = await App.GraphClient.Me.Drive.Special.AppRoot.ItemWithPath(App.DatabaseName).Content.Request().GetAsync();

                        // The whole download is read into memory first, so a failed download
                        // leaves the local database as it was. The content stream is then closed.
                        var download = new MemoryStream();
                        using (fileStream) { fileStream.CopyTo(download); }

                        // File.Create truncates an existing file, so the downloaded bytes replace
                        // the whole database at the same path the backup reads.
                        using (var destination = File.Create(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), dbName))))
                        {
                            // Rewinds the copy in memory to the start before writing it.
                            download.Seek(0, SeekOrigin.Begin);
                            download.CopyTo(destination);
                        }
                    }
                    else
                    {
                        actvIndic.IsRunning = false;
                        fondAI.IsVisible = false;
                        message.IsVisible = false;
                        await DisplayAlert(MemoCourses.Resx.AppResources.Attention, MemoCourses.Resx.AppResources.Backup_BackupPage_SL04, "OK");
                        return;
                    }

                }
                catch (Exception ex)
                {
                    // A failed download is reported and ends the restore: no schema steps, no
                    // success message.
                    actvIndic.IsRunning = false;
                    fondAI.IsVisible = false;
                    message.IsVisible = false;
                    // This alert shows the full exception text rather than a resource string.
                    await DisplayAlert(MemoCourses.Resx.AppResources.Attention, ex.ToString(), "OK");
                    return;
                }

                //Paramètres

                try
                {
                    // Each schema block opens its own connection on App.DB_PATH and reads the
                    // table's column list once. Every check in the block tests that snapshot, so
                    // the checks see the table as it was restored. A missing table gives zero
                    // columns, and the Count > 0 test then skips every ALTER. The single &
                    // evaluates both sides, which has no side effect here.
                    using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DB_PATH))
                    {
                        // This row list is local to the block and shadows the field of the same
                        // name. Nothing else in the block reads it.
                        ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>(conn.Table<Parametre>().ToList());
                        var tableInfo = conn.GetTableInfo("Parametre");
                        var columnExists = tableInfo.Any(x => x.Name.Equals("NameTextSize"));
                        // Added columns hold NULL in existing rows. For example, a backup whose
                        // Parametre table lacks only SaveDB gets one ALTER, at the last check; a
                        // backup lacking all fifteen columns gets fifteen.
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN NameTextSize string;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("TriAlpha"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN TriAlpha bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("SortCat"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN SortCat string;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("SortCatArt"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN SortCatArt string;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("SortCatFav"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN SortCatFav string;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("SortCatListFav"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN SortCatListFav string;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("EmptyCartConfirm"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN EmptyCartConfirm bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("StopModifAchats"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN StopModifAchats bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("StopModifAchatsOn"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN StopModifAchatsOn bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("HideSwipeHelper"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN HideSwipeHelper bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("WallpaperName"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN WallpaperName string;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("SaveTotalCart"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN SaveTotalCart bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("ClearCart"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN ClearCart bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("LogoIsVisible"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN LogoIsVisible bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("SaveDB"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Parametre ADD COLUMN SaveDB bool;"); }
                    }
                }
                catch
                {
                    // SL06 is shown with the table name appended, and the restore moves on to the
                    // next table.
                    await DisplayAlert(MemoCourses.Resx.AppResources.Attention, MemoCourses.Resx.AppResources.Backup_BackupPage_SL06 + " Parametre", "OK");
                }
                
                //Panier

                try
                {
                    using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DB_PATH))
                    {
                        // This local list shadows the field. It is used only for the null check
                        // when ColorChkBox is added, and a list built from ToList is not null
                        // there.
                        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>(conn.Table<Panier>().ToList());

                        var tableInfo = conn.GetTableInfo("Panier");
                        var columnExists = tableInfo.Any(x => x.Name.Equals("NameFontSize"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Panier ADD COLUMN NameFontSize double;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("Prix"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Panier ADD COLUMN Prix float;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("TotalArt"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Panier ADD COLUMN TotalArt float;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("TotalVisible"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Panier ADD COLUMN TotalVisible bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("QteVisible"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Panier ADD COLUMN QteVisible bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("ColorChkBox"));
                        if (tableInfo.Count > 0 & !columnExists)
                        {
                            conn.Execute("ALTER TABLE Panier ADD COLUMN ColorChkBox string;");
                            // The column is new, so existing rows hold NULL in it. The helper is
                            // called here with App.colorChkBox, and it is called again with the
                            // wallpaper colour after the switch below.
                            if (DB_PanierList != null) { dbHelper.ChangeColorChkBoxPanier(App.colorChkBox); }
                        }
                        columnExists = tableInfo.Any(x => x.Name.Equals("IsMoved"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE Panier ADD COLUMN IsMoved bool;"); }
                    }
                }
                    
                catch
                {
                    await DisplayAlert(MemoCourses.Resx.AppResources.Attention, MemoCourses.Resx.AppResources.Backup_BackupPage_SL06 + " Panier", "OK");
                }
                
                //Art panier

                try
                {
                    using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DB_PATH))
                    {
                        // Same pattern as the Panier block, with five checked columns. This list
                        // is also local and shadows the field.
                        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>(conn.Table<ArtPanier>().ToList());
                        var tableInfo = conn.GetTableInfo("ArtPanier");
                        var columnExists = tableInfo.Any(x => x.Name.Equals("Prix"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE ArtPanier ADD COLUMN Prix float;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("TotalArt"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE ArtPanier ADD COLUMN TotalArt float;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("TotalVisible"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE ArtPanier ADD COLUMN TotalVisible bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("QteVisible"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE ArtPanier ADD COLUMN QteVisible bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("ColorChkBox"));
                        if (tableInfo.Count > 0 & !columnExists)
                        {
                            conn.Execute("ALTER TABLE ArtPanier ADD COLUMN ColorChkBox string;");
                            // The page field colorChkBox is passed here. It is still null unless
                            // an earlier restore on this page has set it. The call after the
                            // wallpaper switch passes the colour derived from the wallpaper.
                            if (DB_ArtPanierList != null) { dbHelper.ChangeColorChkBoxArtPanier(colorChkBox); }
                        }

                    }
                }
                catch
                {
                    await DisplayAlert(MemoCourses.Resx.AppResources.Attention, MemoCourses.Resx.AppResources.Backup_BackupPage_SL06 + " ArtPanier", "OK");
                }

                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DB_PATH))
                {
                    // GetTableInfo returns one entry per column, so a count of zero means the
                    // table does not exist, and it is then created. An existing HistPrix is left
                    // as it is, with no column checks. Unlike the blocks around it, this one has
                    // no try.
                    var tableInfo = conn.GetTableInfo("HistPrix");
                    int columnExists = tableInfo.Count();
                    if (columnExists == 0) { conn.Execute("CREATE TABLE HistPrix (ID integer NOT NULL, NomListe varchar, Name varchar, DateModif bigint, Prix float, PRIMARY KEY(ID AUTOINCREMENT))"); }
                }

                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DB_PATH))
                {
                    // Same existence test and creation for HistPaniers, also without a try.
                    var tableInfo = conn.GetTableInfo("HistPaniers");
                    int columnExists = tableInfo.Count();
                    if (columnExists == 0) { conn.Execute("CREATE TABLE HistPaniers (ID integer NOT NULL, DateModif bigint, TotalPaniers float, PRIMARY KEY(ID AUTOINCREMENT))"); }
                }
                try
                {
                    using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DB_PATH))
                    {
                        // Same column-adding pattern for ListeAchats, with six checked columns.
                        // The list read here is not used afterwards.
                        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>(conn.Table<ListeAchats>().ToList());
                        var tableInfo = conn.GetTableInfo("ListeAchats");
                        var columnExists = tableInfo.Any(x => x.Name.Equals("TotalAchats"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE ListeAchats ADD COLUMN TotalAchats float;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("SeparateurV"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE ListeAchats ADD COLUMN SeparateurV bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("TotalLAV"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE ListeAchats ADD COLUMN TotalLAV bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("DeviseV"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE ListeAchats ADD COLUMN DeviseV bool;"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("ImageShop"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE ListeAchats ADD COLUMN ImageShop byte[];"); }
                        columnExists = tableInfo.Any(x => x.Name.Equals("LogoColWidth"));
                        if (tableInfo.Count > 0 & !columnExists) { conn.Execute("ALTER TABLE ListeAchats ADD COLUMN LogoColWidth int;"); }
                    }
                }
                catch
                {
                    // Reported like the other schema blocks; the restore continues with the
                    // wallpaper step.
                    await DisplayAlert(MemoCourses.Resx.AppResources.Attention, MemoCourses.Resx.AppResources.Backup_BackupPage_SL06 + " ListeAchats", "OK");
                }

                try
                {
                    // The wallpaper is read from the restored database. If it cannot be read, the
                    // default wallpaper name is used, and that maps to the default bar colour below.
                    imageName = dbparametre.GetAllParametre()[0].WallpaperName;
                }
                catch
                {
                    imageName = "wallpapers.png";

                }

                // Bar colours change only when this page's direct parent is a NavigationPage.
                // Otherwise the switch and both recolouring calls are skipped, and colorChkBox
                // keeps its earlier value.
                if (Parent is NavigationPage navigationPage)
                {
                    // Example: wallpapers_3.png gives #09506B for both the bar and the checkbox
                    // colour. wallpapers_2.png, any unlisted name and the default name all give
                    // #455F60. The bar text is white in every case.
                    switch (imageName)
                    {
                        case "wallpapers_2.png":
                            navigationPage.BarBackgroundColor = Color.FromHex("#455F60");
                            colorChkBox = "#455F60";
                            navigationPage.BarTextColor = Color.White;
                            break;
                        case "wallpapers_3.png":
                            navigationPage.BarBackgroundColor = Color.FromHex("#09506B");
                            colorChkBox = "#09506B";
                            navigationPage.BarTextColor = Color.White;
                            break;
                        case "wallpapers_4.png":
                            navigationPage.BarBackgroundColor = Color.FromHex("#725702");
                            colorChkBox = "#725702";
                            navigationPage.BarTextColor = Color.White;
                            break;
                        case "wallpapers_6.png":
                            navigationPage.BarBackgroundColor = Color.FromHex("#424242");
                            colorChkBox = "#424242";
                            navigationPage.BarTextColor = Color.White;
                            break;
                        default:
                            navigationPage.BarBackgroundColor = Color.FromHex("#455F60");
                            colorChkBox = "#455F60";
                            navigationPage.BarTextColor = Color.White;
                            break;
                    }

                    // These checks read the fields, which start non-null and are not set to null
                    // in this code, so both helpers run with the colour chosen by the switch.
                    if (DB_PanierList != null) { dbHelper.ChangeColorChkBoxPanier(colorChkBox); }
                    if (DB_ArtPanierList != null) { dbHelper.ChangeColorChkBoxArtPanier(colorChkBox); }

                }

                // The overlay is hidden only after every schema and recolouring step has finished,
                // just before the success message.
                actvIndic.IsRunning = false;
                fondAI.IsVisible = false;
                message.IsVisible = false;

                await DisplayAlert(MemoCourses.Resx.AppResources.Information, MemoCourses.Resx.AppResources.Backup_BackupPage_SL05, "OK");

                // Setting a new MainPage on the main thread rebuilds the page tree after the
                // restore. This page is dropped along with the old tree.
                Application.Current.MainPage.Dispatcher.BeginInvokeOnMainThread(() => {Application.Current.MainPage = new MainPage();});
                
            }
        }

        /// <summary>
        /// Asks for confirmation (SL09, SL10). Only after App.SignOut completes are the buttons
        /// reset, so that sign-in is possible again and backup and restore are not.
        /// </summary>
        async void OnSignOut(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert(MemoCourses.Resx.AppResources.Backup_BackupPage_SL09, MemoCourses.Resx.AppResources.Backup_BackupPage_SL10, MemoCourses.Resx.AppResources.Oui, MemoCourses.Resx.AppResources.Non);
            if (answer)
            {
                await(Xamarin.Forms.Application.Current as App).SignOut();
                btnConnect.IsEnabled = true;
                btnBackup.IsEnabled = false;
                btnRestore.IsEnabled = false;
            }
        }

        /// <summary>
        /// The buttons switch only when SignIn completes without an exception. On failure the
        /// exception message is shown under a fixed English title, and the buttons keep their
        /// state.
        /// </summary>
        async void OnSignIn(object sender, EventArgs e)
        {
            try
            {
                await(Xamarin.Forms.Application.Current as App).SignIn();
                btnConnect.IsEnabled = false;
                btnBackup.IsEnabled = true;
                btnRestore.IsEnabled = true;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Authentication Error", ex.Message, "OK");
            }
        }


        /// <summary>
        /// The confirmation text here is fixed and not taken from the resources. On Yes, the
        /// handler only opens a support page in the browser; the app deletes nothing itself.
        /// </summary>
        async void btnMsftDel_Clicked(object sender, EventArgs e)
        {

            bool answer = await DisplayAlert(MemoCourses.Resx.AppResources.Attention, "La suppression de votre compte Microsoft supprimera toutes les sauvegardes. Voulez-vous continuer ?", MemoCourses.Resx.AppResources.Oui, MemoCourses.Resx.AppResources.Non);
            if (answer)
            {
                uri = new Uri("https://support.microsoft.com/home/contact?linkquery=Learn%20about%20closing%20a%20microsoft%20account");
                OpenBrowser(uri);
            }
            
        }

        /// <summary>
        /// Opens the URI in the system browser through Xamarin.Essentials. Because it is async
        /// void, callers cannot await it or learn whether the browser opened.
        /// </summary>
        public async void OpenBrowser(Uri uri) { await Xamarin.Essentials.Browser.OpenAsync(uri); }


    }
}
