/*
 * Lets the user pick one of three UI languages and, when the command runs, applies that culture
 * and stores its upper-case code in the shared parameter record. It then points App at the
 * matching database file and rebuilds the main page. The constructor loads the parameter list,
 * keeps its first record and builds the language list before the command is wired. ChangeLanguage
 * must finish before the command picks the path, since the command reads parametres.Language,
 * which ChangeLanguage sets. CopyDB copies an embedded resource into local application data if no
 * file of that name exists there.
 */
using System;
using System.Linq;
using System.ComponentModel;
using MemoCourses.Helpers;
using MemoCourses.Models;
using System.Windows.Input;
using System.Collections.ObjectModel;
using MemoCourses.Resx;
using System.Globalization;
using System.Threading;
using System.Reflection;
using System.IO;
using MemoCourses.Views;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Security.Principal;

namespace MemoCourses.ViewModels
{
    public class ChangeLanguageViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        ReadAllParametreList dbparametre = new ReadAllParametreList();
        /// <summary>
        /// First parameter record, read in the constructor; ChangeLanguage rewrites its Language
        /// field before saving it.
        /// </summary>
        Parametre parametres;
        private ObservableCollection<Article> DB_ArticleList = new ObservableCollection<Article>();
        private ObservableCollection<Article> DB_ArticleList_Init = new ObservableCollection<Article>();
        public ObservableCollection<Language> Languages { get; set; }
        public Language SelectedLanguage { get; set; }
        public ICommand ChangeLanguageCommand { get; set; }
        string DatabaseName;
        string current_DatabaseName;
        public ChangeLanguageViewModel()
        {

            // If the first read throws, the thread blocks for two seconds and reads once more; a
            // second failure propagates out of the constructor.
            try { DB_ParametreList = dbparametre.GetAllParametre(); }
            catch { Task.Delay(2000).Wait(); DB_ParametreList = dbparametre.GetAllParametre(); };
            // The list must hold at least one record; an empty list throws here.
            parametres = DB_ParametreList[0];
            LoadLanguage();

            ChangeLanguageCommand = new Command(async () =>
            {
                var x = Thread.CurrentThread.CurrentUICulture.Name;

        

                // Compares the selected two-letter code with the first two characters of the UI
                // culture name, so choosing "fr" while the name is "fr-FR" changes nothing.
                if (SelectedLanguage.CI != x.Substring(0, 2))
                {
                    // Any code outside fr, it and en falls back to en here, whereas LoadLanguage
                    // and ChangeLanguage fall back to fr.
                    if (SelectedLanguage.CI != "fr" && SelectedLanguage.CI != "it" && SelectedLanguage.CI != "en" ) { SelectedLanguage.CI = "en"; }
                    LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(SelectedLanguage.CI));
                    // ChangeLanguage is awaited, so its saves into the three files are done and
                    // parametres.Language holds the new upper-case code when the switch below
                    // reads it and sets the path.
                    await ChangeLanguage();
                    // For example, "IT" selects MemoCourses_IT.db3; any value other than FR or IT
                    // selects the English file.
                    switch (parametres.Language)
                    {
                        case "FR":
                            DatabaseName = "MemoCourses.db3";
                            break;
                        case "IT":
                            DatabaseName = "MemoCourses_IT.db3";
                            break;
                        default:
                            DatabaseName = "MemoCourses_EN.db3";
                            break;
                    }

                    App.DB_PATH = Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), DatabaseName));
                    // Opens a new database object on the same path just stored in App.DB_PATH.
                    App.database = new MemoCoursesDatabase(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), DatabaseName));

                    await Task.Delay(1000);

                    // After the one-second pause, a fresh MainPage is built on the main thread, so
                    // it is created while the new culture is set.
                    Application.Current.MainPage.Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = new MainPage();
                    });
                }
            });
        }
        #region Language
        /// <summary>
        /// Builds the list with localized display names and selects the entry whose code matches
        /// the current culture's two-letter code. If none matches, it selects French, then applies
        /// that choice as the culture.
        /// </summary>
        private void LoadLanguage()
        {
            Languages = new ObservableCollection<Language>
            {
                new Language(AppResources.English,"en"),
                new Language(AppResources.Italiano,"it"),
                new Language(AppResources.French,"fr"),
            };

            SelectedLanguage = Languages.FirstOrDefault(pro => pro.CI == LocalizationResourceManager.Instance.CurrentCulture.TwoLetterISOLanguageName);
            if (SelectedLanguage == null) { SelectedLanguage = Languages.FirstOrDefault(pro => pro.CI == "fr"); }
            if (SelectedLanguage.CI != "fr" && SelectedLanguage.CI != "it" && SelectedLanguage.CI != "en") { SelectedLanguage.CI = "fr"; }
            LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(SelectedLanguage.CI));

        }

       
        /// <summary>
        /// Reselects the language from the culture the command has just set, then writes the code
        /// into parametres. It saves the record once with the current App.Database, then once after
        /// each of three changes to App.DatabaseName and App.DB_PATH. At the end, those two values
        /// point at the selected language's file.
        /// </summary>
        private async Task ChangeLanguage()
        {
            // Resets App.ctrLang and, below, sets App.Languagechanged before the saves start.
            App.ctrLang = 0;
            Languages = new ObservableCollection<Language>
            {
                new Language(AppResources.English,"en"),
                new Language(AppResources.Italiano,"it"),
                new Language(AppResources.French,"fr"),
            };
            SelectedLanguage = Languages.FirstOrDefault(pro => pro.CI == LocalizationResourceManager.Instance.CurrentCulture.TwoLetterISOLanguageName);
            App.Languagechanged = true;
            if (SelectedLanguage.CI != "fr" && SelectedLanguage.CI != "it" && SelectedLanguage.CI != "en") { SelectedLanguage.CI = "fr"; }
            LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(SelectedLanguage.CI));

            // For example, "it" becomes "IT", the form the switches below and in the command match
            // against.
            parametres.Language = SelectedLanguage.CI.ToString().ToUpper();

            switch (parametres.Language)
            {
                case "FR":
                    current_DatabaseName = "MemoCourses.db3";
                    break;
                case "IT":
                    current_DatabaseName = "MemoCourses_IT.db3";
                    break;
                default:
                    current_DatabaseName = "MemoCourses_EN.db3";
                    break;
            }

            // This first save goes through whatever database App.Database targets at the moment,
            // before the name and path are changed.
            await App.Database.SaveParametreAsync(parametres);

            // The name and path are cycled through the Italian, English and French files, in that
            // order, with a save after each change.
            App.DatabaseName = "MemoCourses_IT.db3";
            App.DB_PATH = Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), App.DatabaseName));
            await App.Database.SaveParametreAsync(parametres);

            App.DatabaseName = "MemoCourses_EN.db3";
            App.DB_PATH = Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), App.DatabaseName));
            await App.Database.SaveParametreAsync(parametres);

            App.DatabaseName = "MemoCourses.db3";
            App.DB_PATH = Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), App.DatabaseName));
            await App.Database.SaveParametreAsync(parametres);
            // Restores App.DatabaseName, and then App.DB_PATH, to the file for the selected
            // language, undoing the cycle above.
            switch (parametres.Language)
            {
                case "FR":
                    App.DatabaseName = "MemoCourses.db3";
                    break;
                case "IT":
                    App.DatabaseName = "MemoCourses_IT.db3";
                    break;
                default:
                    App.DatabaseName = "MemoCourses_EN.db3";
                    break;
            }

            App.DB_PATH = Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), App.DatabaseName));
        }
        #endregion
        #region Copy DBfile to appdata

        public void CopyDB(String filename)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Takes the first manifest resource whose name contains filename; First throws if no
            // name matches.
            string resoursename = assembly.GetManifestResourceNames().First<string>(s => s.Contains(filename));

            using Stream inputStream = assembly.GetManifestResourceStream(resoursename);
            string outputfilename = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), filename);

            // An existing file is left as it is, so repeated calls never overwrite local data.
            if (!File.Exists(outputfilename))
            {
                using (BinaryReader br = new BinaryReader(inputStream))
                {
                    using (BinaryWriter bw = new BinaryWriter(new FileStream(outputfilename, FileMode.Create)))
                    {
                        byte[] buffer = new byte[2048];
                        int length = 0;
                        // Copies in chunks of 2048 bytes until Read returns 0 at the end of the
                        // stream.
                        while ((length = br.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            bw.Write(buffer, 0, length);
                        }

                    }
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
