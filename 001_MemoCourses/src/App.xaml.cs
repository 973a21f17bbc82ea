/*
 * Sets up the app at launch: it copies three bundled SQLite files, one per language, into local
 * app data and picks the file and UI culture from the saved Language setting or the phone's
 * culture. It also builds the MSAL client used to sign in to Microsoft Graph. The static Database
 * property opens a file named by the shared static DatabaseName, and the constructor changes that
 * name between saves to write the same setting into each file. The sign-in methods fill bindable
 * user properties that raise change notifications for the UI. OnResume re-reads the settings to
 * decide whether the screen stays on.
 */
using MemoCourses.Services;
using MemoCourses.Views;
using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Http.Headers;
using System.IO;
using System;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using System.Net;
using System.Net.Http;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using Application = Xamarin.Forms.Application;
using System.Collections.ObjectModel;
using Syncfusion.Licensing;
using System.Globalization;
using Xamarin.Essentials;


namespace MemoCourses
{
    public partial class App : Application, INotifyPropertyChanged
    {
        /// <summary>
        /// Cached connection. Once it is non-null, the getter no longer chooses a language and only
        /// reopens the file named by DatabaseName.
        /// </summary>
        public static MemoCoursesDatabase database;
        public static string DB_PATH, CatFilter="", AchatCatFilter="", ArticleCatFilter="", AchatFavCatFilter="", FavFilter="", FavCatFilter="";
        public static string currentListeAchat;
        public static bool AddUnit, AddListeAchats, AddCategorie, AddArticle, AddDest, ArticleSearched, AchatSearched, FavoriSearched;
        public static Models.Article ArticleMem;
        public static Models.Achat AchatMem;
        public static string imageName;
        public static int ctrLang = 0;
        public static byte[] imgByte, productByte, productAchatsByte;
        public static string createdFromListeAchats="";
        public static string _barcode;
        public static ZXing.BarcodeFormat _barcodeformat;
        public static string ArticleName, DatabaseName;
        public static bool Languagechanged;
        public static bool displaySwipeHelper;
        public static string telLanguage, telLanguageComp, imagename;
        public static bool first_pass;
        public static bool nameBlocked;
        public static string creation_Page, contextImgDisplay, colorChkBox, currentAchat, newListeAchat, _achatName;
        public static bool transferArt, transferArtFav;
        public static string listeAchatSrc;
        public static float qteArt;
        public static Color barBackgroundColor;
        public static bool ScanModifyProduct, ScanMatchPage;

        /// <summary>
        /// First settings row, reloaded from dbparametre before each use.
        /// </summary>
        Models.Parametre parametres; 

        private ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        private ReadAllParametreList dbparametre = new ReadAllParametreList();

        public static MemoCoursesDatabase Database
        {
            get
            {
                // Only the first access reads the settings and chooses a file.
                if (database == null)
                {
                    DatabaseName = "MemoCourses_EN.db3";

                    ObservableCollection<Parametre> gg = new ObservableCollection<Parametre>();
                    ReadAllParametreList d = new ReadAllParametreList();

                    gg = d.GetAllParametre();
                    // Assumes the settings table has at least one row; an empty list makes this
                    // index throw.
                    Parametre pp = gg[0];

                    if (pp.Language == "")
                    {
                        string telLangueTest;
                        string uiCultureName = CultureInfo.CurrentCulture.Name;

                        if (uiCultureName != null)
                        {
                            // A culture such as "it-IT" gives "it". An empty name, as for the
                            // invariant culture, falls back to "fr".
                            if (uiCultureName.Length >= 2)
                            { telLangueTest = uiCultureName.Substring(0, 2); }
                            else
                                telLangueTest = "fr";
                        }
                        else
                            telLangueTest = "fr";

                        if (telLangueTest == "it")
                        { DatabaseName = "MemoCourses_IT.db3"; }
                        else if (telLangueTest == "fr")
                        { DatabaseName = "MemoCourses.db3"; }
                    }
                    else
                    {
                        if (pp.Language == "IT")
                        { DatabaseName = "MemoCourses_IT.db3"; }
                        else if (pp.Language == "FR")
                        { DatabaseName = "MemoCourses.db3"; }
                        else { DatabaseName = "MemoCourses_EN.db3"; }
                    }
                    // The first access ignores any DatabaseName set by the caller and picks the
                    // file itself. A saved Language of "IT" or "FR" selects that file and anything
                    // else selects English. With no saved Language it goes by the phone's culture,
                    // as the constructor does: "it" selects Italian, "fr" or an unreadable culture
                    // selects French, and any other culture keeps English.
                    database = new MemoCoursesDatabase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));


                }
                else
                {
                    // After the first access, every read of Database opens a new
                    // MemoCoursesDatabase on whatever DatabaseName holds at that moment. So
                    // changing DatabaseName redirects later calls, and the constructor relies on
                    // this to write to each language file in turn.
                    database = new MemoCoursesDatabase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));

                }
                return database;
            }
        }

        public void CopyDB(string filename)
        {
            // Matches by substring and takes the first hit. First throws if no embedded resource
            // name contains the file name.
            string resourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames().First(s => s.Contains(filename));
            using Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            string targetPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), filename);

            // An existing file is never overwritten, so the user's data survives later launches
            // and only the first run copies the bundled file.
            if (!System.IO.File.Exists(targetPath))
            {
                using (BinaryReader reader = new BinaryReader(resourceStream))
                {
                    using (BinaryWriter writer = new BinaryWriter(new FileStream(targetPath, FileMode.Create)))
                    {
                        // Copies in 2048-byte blocks. The last block writes only the count
                        // actually read, so a final partial block is not padded.
                        byte[] buffer = new byte[2048];
                        int count;
                        while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            writer.Write(buffer, 0, count);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Three Graph scopes, used for both silent and interactive token requests.
        /// </summary>
        private readonly string[] Scopes = "User.Read Calendars.Read Files.ReadWrite.AppFolder".Split(' ');
        private bool isSignedIn;
        private string userName, userDrive, userEmail;
        private ImageSource userPhoto;

        /// <summary>
        /// Changing it also notifies IsSignedOut, since that value is derived from the same field.
        /// </summary>
        public bool IsSignedIn
        {
            get => isSignedIn;
            set { isSignedIn = value; OnPropertyChanged("IsSignedIn"); OnPropertyChanged("IsSignedOut"); }
        }

        public bool IsSignedOut
        {
            get => !isSignedIn;
        }

        public string UserName
        {
            get => userName;
            set { userName = value; OnPropertyChanged("UserName"); }
        }

        public string UserEmail
        {
            get => userEmail;
            set { userEmail = value; OnPropertyChanged("UserEmail"); }
        }

        public string UserDrive
        {
            get => userDrive;
            set { userDrive = value; OnPropertyChanged("UserDrive"); }
        }

        public ImageSource UserPhoto
        {
            get => userPhoto;
            set { userPhoto = value; OnPropertyChanged("UserPhoto"); }
        }

        /// <summary>
        /// Built in the constructor, so SignIn, SignOut and InitializeGraphClientAsync need an App
        /// instance to exist first.
        /// </summary>
        public static IPublicClientApplication PCA = null;
        public static object AuthUIParent = null;
        /// <summary>
        /// Read only in the constructor, so it takes effect only if assigned before App is created.
        /// </summary>
        public static string iOSKeychainSecurityGroup = null;
        public static GraphServiceClient GraphClient = null;

        public App()
        {
            // Registered before InitializeComponent so the license is in place before any XAML is
            // loaded.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();

            var builder = PublicClientApplicationBuilder.Create("YOUR_CLIENT_ID")
                .WithRedirectUri("msauth://com.TorroTo.memocourses");

            // The iOS keychain group is added only when platform code set one.
            if (!string.IsNullOrEmpty(iOSKeychainSecurityGroup))
            {
                builder = builder.WithIosKeychainSecurityGroup(iOSKeychainSecurityGroup);
            }

            PCA = builder.Build();

            // All three language files are copied so the app can switch to any of them later.
            // DatabaseName is reassigned by the switch below.
            DatabaseName = "MemoCourses.db3";
            CopyDB(DatabaseName);
            DatabaseName = "MemoCourses_IT.db3";
            CopyDB(DatabaseName);
            DatabaseName = "MemoCourses_EN.db3";
            CopyDB(DatabaseName);

            // Keeps the full culture name, while telLanguage keeps only its first two letters.
            telLanguageComp = CultureInfo.CurrentCulture.Name;
            if (CultureInfo.CurrentCulture.Name != null)
            {
                if (CultureInfo.CurrentCulture.Name.Length >= 2)
                { telLanguage = CultureInfo.CurrentCulture.Name.Substring(0, 2); }
                else
                    telLanguage = "fr";
            }
            else
                telLanguage = "fr";

            // Example: "it-IT" goes to the "it" case. "en-US" or "de-DE" goes to the default case,
            // which starts from the English file.
            switch (telLanguage)
            {
                case "fr":
                    DatabaseName = "MemoCourses.db3";
                    DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                    // Settings are first read with DB_PATH pointing at the file matching the phone
                    // language.
                    DB_ParametreList = dbparametre.GetAllParametre();
                    parametres = DB_ParametreList[0];

                    // An empty Language means first run. With "FR", the French file and culture
                    // are kept.
                    if (parametres.Language == "" | parametres.Language == "FR")
                    {
                        DatabaseName = "MemoCourses.db3";
                        DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                        MemoCourses.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("fr"));
                        // On first run the chosen language is written into all three files, so
                        // later launches follow the saved Language wherever they start.
                        if (parametres.Language == "")
                        {
                            parametres.Language = "FR";
                            // This is the first Database access in the constructor, so it goes
                            // through the first-access branch of the getter and sets DatabaseName
                            // on its own. The later saves use the DatabaseName assigned just
                            // before each of them. Each save is waited for, so the menu built
                            // next reads the saved language.
                            Database.SaveParametreAsync(parametres).Wait();
                            // The French path is saved here and restored below, because the loop
                            // over the other files changes DB_PATH.
                            string sv_DB_PATH = DB_PATH;
                            DatabaseName = "MemoCourses_IT.db3";
                            DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                            DB_ParametreList = dbparametre.GetAllParametre();
                            parametres = DB_ParametreList[0];
                            parametres.Language = "FR";
                            Database.SaveParametreAsync(parametres).Wait();


                            DatabaseName = "MemoCourses_EN.db3";
                            DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                            DB_ParametreList = dbparametre.GetAllParametre();
                            parametres = DB_ParametreList[0];
                            parametres.Language = "FR";
                            Database.SaveParametreAsync(parametres).Wait();

                            // Restores the French file as current for the rest of startup.
                            DB_PATH = sv_DB_PATH;
                            DatabaseName = "MemoCourses.db3";
                        }
                    }
                    else if (parametres.Language == "IT")
                    {
                        DatabaseName = "MemoCourses_IT.db3";
                        DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                        MemoCourses.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("it"));
                    }
                    else if (parametres.Language == "EN")
                    {
                        DatabaseName = "MemoCourses_EN.db3";
                        DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                        MemoCourses.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("en"));
                    }
                   
                    break;
                // Same steps as the French case, with Italian as the phone language and the value
                // written on first run.
                case "it":
                    DatabaseName = "MemoCourses_IT.db3";
                    DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));

                    DB_ParametreList = dbparametre.GetAllParametre();
                    parametres = DB_ParametreList[0];

                    if (parametres.Language == "" | parametres.Language == "IT")
                    {
                        DatabaseName = "MemoCourses_IT.db3";
                        DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                        MemoCourses.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("it"));
                        if (parametres.Language == "")
                        {
                            parametres.Language = "IT";
                            Database.SaveParametreAsync(parametres).Wait();
                            // Keeps the Italian path while the French and English files are
                            // updated.
                            string sv_DB_PATH = DB_PATH;
                            DatabaseName = "MemoCourses.db3";
                            DB_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName);
                            DB_ParametreList = dbparametre.GetAllParametre();
                            parametres = DB_ParametreList[0];
                            parametres.Language = "IT";
                            Database.SaveParametreAsync(parametres).Wait();

                            DatabaseName = "MemoCourses_EN.db3";
                            DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                            DB_ParametreList = dbparametre.GetAllParametre();
                            parametres = DB_ParametreList[0];
                            parametres.Language = "IT";
                            Database.SaveParametreAsync(parametres).Wait();

                            // Returns to the Italian file once all three files hold "IT".
                            DB_PATH = sv_DB_PATH;
                            DatabaseName = "MemoCourses_IT.db3";

                        }
                    }
                    else if (parametres.Language == "FR")
                    {
                        DatabaseName = "MemoCourses.db3";
                        DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                        MemoCourses.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("fr"));
                    }
                    else if (parametres.Language == "EN")
                    {
                        DatabaseName = "MemoCourses_EN.db3";
                        DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                        MemoCourses.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("en"));
                    }
                    break;
                // Any other phone language, English included, starts from the English file and
                // follows the same steps as the French case.
                default:
                    DatabaseName = "MemoCourses_EN.db3";
                    DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                    DB_ParametreList = dbparametre.GetAllParametre();
                    parametres = DB_ParametreList[0];
                    if (parametres.Language == "" | parametres.Language == "EN")
                    {
                        DatabaseName = "MemoCourses_EN.db3";
                        DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                        MemoCourses.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("en"));

                        if (parametres.Language == "")
                        {
                            parametres.Language = "EN";
                            Database.SaveParametreAsync(parametres).Wait();
                            // Keeps the English path while the Italian and French files are
                            // updated.
                            string sv_DB_PATH = DB_PATH;
                            DatabaseName = "MemoCourses_IT.db3";
                            DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                            DB_ParametreList = dbparametre.GetAllParametre();
                            parametres = DB_ParametreList[0];
                            parametres.Language = "EN";
                            Database.SaveParametreAsync(parametres).Wait();


                            DatabaseName = "MemoCourses.db3";
                            DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                            DB_ParametreList = dbparametre.GetAllParametre();
                            parametres = DB_ParametreList[0];
                            parametres.Language = "EN";
                            Database.SaveParametreAsync(parametres).Wait();

                            // Returns to the English file once all three files hold "EN".
                            DB_PATH = sv_DB_PATH;
                            DatabaseName = "MemoCourses_EN.db3";
                        }
                    }
                    else if (parametres.Language == "IT")
                    {
                        DatabaseName = "MemoCourses_IT.db3";
                        DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                        MemoCourses.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("it"));
                    }
                    else if (parametres.Language == "FR")
                    {
                        DatabaseName = "MemoCourses.db3";
                        DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                        MemoCourses.Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("fr"));
                    }
                    break;
            }

            // Registered before MainPage is created, so it is available to anything MainPage's
            // construction resolves.
            DependencyService.Register<MockDataStore>();

            // Created last, after the culture and database file are settled.
            MainPage = new MainPage();

        }

        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {
        }

        /// <summary>
        /// Settings are re-read when the app comes back, so a change to AutoScreenLockEnabled made
        /// in the app takes effect on resume.
        /// </summary>
        protected override void OnResume()
        {
            DB_ParametreList = dbparametre.GetAllParametre();
            parametres = DB_ParametreList[0];
            // True keeps the display on; false gives the system back control of screen timeout.
            if (parametres.AutoScreenLockEnabled)
                Xamarin.Essentials.DeviceDisplay.KeepScreenOn = true;
            else
                Xamarin.Essentials.DeviceDisplay.KeepScreenOn = false;
        }

        /// <summary>
        /// Tries the cache first and falls back to an interactive login, then builds the Graph
        /// client. The token returned here is not kept; the Graph client asks MSAL again for each
        /// request.
        /// </summary>
        public async Task SignIn()
        {
            try
            {
                // FirstOrDefault gives null when no account is cached. MSAL then asks for
                // interaction, which the catch below handles.
                var accounts = (await App.PCA.GetAccountsAsync()).ToList();

                await App.PCA.AcquireTokenSilent(Scopes, accounts.FirstOrDefault()).ExecuteAsync();
            }
            catch (MsalUiRequiredException E)
            {
                // MSAL signals with MsalUiRequiredException that a prompt is required, for example
                // when no account is cached or the session has expired.
                var authBuilder = App.PCA.AcquireTokenInteractive(Scopes);
                // The parent activity or window is attached only when platform code supplied one.
                if (App.AuthUIParent != null)
                {
                    authBuilder = authBuilder.WithParentActivityOrWindow(App.AuthUIParent);
                }
                await authBuilder.ExecuteAsync();

            }
            catch (Exception)
            {
                // Any other failure is passed on to the caller, which shows it.
                throw;
            }

            // Without a cached account this leaves IsSignedIn false.
            await InitializeGraphClientAsync();

        }

        /// <summary>
        /// Signs out every cached account and resets the bound user fields.
        /// </summary>
        public async Task SignOut()
        {
            var accounts = await App.PCA.GetAccountsAsync();

            //Remove all accounts
            while (accounts.Any())
            {
                // The account list is fetched again after each removal rather than walking a stale
                // list, and the loop stops once MSAL reports none.
                await PCA.RemoveAsync(accounts.First());
                accounts = await App.PCA.GetAccountsAsync();
            }

            //Clear UX
            UserPhoto = null;
            // Reset to empty strings rather than null.
            UserName = string.Empty;
            UserEmail = string.Empty;
            IsSignedIn = false;
        }

        /// <summary>
        /// Reads the signed-in user's profile through GraphClient, so InitializeGraphClientAsync
        /// must have set it first.
        /// </summary>
        private async Task GetUserInfo()
        {
            //Get user info
            var user = await GraphClient.Me.Request().GetAsync();

            //Get user photo
            UserPhoto = ImageSource.FromStream(() => GetUserPhoto());

            UserName = user.DisplayName;
            // Falls back to the user principal name when Mail is null or empty.
            UserEmail = string.IsNullOrEmpty(user.Mail) ? user.UserPrincipalName : user.Mail;

            var drive = user.Drive;
            var drives = user.Drives;
        }

        /// <summary>
        /// Returns null if the assembly has no resource with that name.
        /// </summary>
        private Stream GetUserPhoto()
        {
            var assembly = IntrospectionExtensions.GetTypeInfo(typeof(MemoCourses.App)).Assembly;

            Stream stream = assembly.GetManifestResourceStream("MemoCourses.no-profile-pic.png");

            return stream;
        }

        /// <summary>
        /// Creates GraphClient and loads the profile when at least one account is cached; otherwise
        /// it marks the user signed out.
        /// </summary>
        private async Task InitializeGraphClientAsync()
        {

            var accounts = await App.PCA.GetAccountsAsync();
            // The lambda below captures this list, so later requests use the account cached at
            // this moment.
            var currentAccounts = accounts;

            try
            {
                if (currentAccounts.Count() > 0)
                {
                    App.GraphClient = new GraphServiceClient(
                        new DelegateAuthenticationProvider(
                            async (requestMessage) =>
                            {
                                // Each Graph request gets a token silently for that account, so
                                // MSAL can renew it without user action. A failed silent call
                                // fails the request.
                                var result = await App.PCA.AcquireTokenSilent(Scopes, currentAccounts.FirstOrDefault())
                                    .ExecuteAsync();

                                // The token is sent as a Bearer header on the outgoing request.
                                requestMessage.Headers.Authorization =
                                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", result.AccessToken);
                            }));

                    // If fetching the profile throws, the exception is passed on to the caller and
                    // IsSignedIn keeps its previous value.
                    await GetUserInfo();

                    // Set only after the profile loads, so the UI never shows signed in with empty
                    // user fields.
                    IsSignedIn = true;
                }
                else
                {
                    // No cached account means signed out. GraphClient keeps any client built
                    // earlier.
                    IsSignedIn = false;
                }

            }
            catch (Exception)
            {
                // Rethrows unchanged. GraphClient stays assigned even when GetUserInfo failed.
                throw;
            }

        }
    }
}
