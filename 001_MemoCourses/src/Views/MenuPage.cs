using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using MemoCourses.Models;
using System.Reflection;
using System.Collections.ObjectModel;
using SQLite;
using System.IO;
using System.Threading.Tasks;
using System.Globalization;
using MemoCourses.ViewModels;

namespace MemoCourses.Views
{
    [DesignTimeVisible(false)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Holds the rows returned by GetAllParametre; the constructor replaces this initial empty
        /// collection, and only the first row is used.
        /// </summary>
        ObservableCollection<Parametre> DB_ParametreList=new ObservableCollection<Parametre>();
        List<HomeMenuItem> menuItems;
        ReadAllParametreList dbparametre=new ReadAllParametreList();
        /// <summary>
        /// The "as" cast gives null when the application's main page is not a MainPage, and the
        /// menu handler calls NavigateFromMenu through this property.
        /// </summary>
        MainPage RootPage { get => Application.Current.MainPage as MainPage; }
        ObservableCollection<Language> Languages { get; set; } 
        /// <summary>
        /// The most recently tapped cell whose View was not null, so ViewCell_Tapped can reset that
        /// cell's background on the next tap.
        /// </summary>
        ViewCell lastCell;
          Parametre parametres;

       public MenuPage()
        {
            InitializeComponent();
            // The database path is built from the platform's local application data folder and
            // App.DatabaseName, and stored on App before any settings are read.
            App.DB_PATH = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), App.DatabaseName));
            try
            {
                DB_ParametreList = dbparametre.GetAllParametre();
                
                // With no stored settings row, no culture is set here and the menu titles use
                // whatever culture is already active.
                if(DB_ParametreList.Count!=0)
                {
                    
                    parametres = DB_ParametreList[0];
                    string ln= parametres.Language;
                    
                     // The stored code maps "FR" to fr and "IT" to it; any other value, including
                     // null, falls to en.
                     switch (ln)
                     {
                            case "FR":
                        Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("fr"));
                                break;
                            case "IT":
                        Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("it"));
                                break;
                            default:
                        Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("en"));
                                break;
                     }
                }
            }
            catch
            {
                // On any exception from the first read, the constructor blocks the UI thread for
                // two seconds and tries once more; an exception from this second read is not
                // caught and leaves the constructor.
                Task.Delay(2000).Wait();
                DB_ParametreList = dbparametre.GetAllParametre();

                if (DB_ParametreList.Count != 0)
                {
                    parametres = DB_ParametreList[0];
                    switch (parametres.Language)
                    {
                        case "FR":
                    Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("fr"));
                            break;
                        case "IT":
                    Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("it"));
                            break;
                        default:
                    Helpers.LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("en"));
                            break;
                    }
                }
            }
            
            // The titles are read from the resources after the culture step above; only the Aide
            // entry has IsSeparator set, which places it at the start of the help and settings
            // group.
            menuItems = new List<HomeMenuItem>
            {
                 new HomeMenuItem() {Id = MenuItemType.Listes, Title =Resx.AppResources.MenuPage_SL29,IconFileName= "listes.png", IsSeparator=false,},
                 new HomeMenuItem() {Id = MenuItemType.Favoris, Title =Resx.AppResources.MenuPage_SL30 ,IconFileName= "favoris.png", IsSeparator=false,},
                new HomeMenuItem() {Id = MenuItemType.Articles, Title =Resx.AppResources.MenuPage_SL31,IconFileName= "articles.png", IsSeparator=false,},
                new HomeMenuItem() {Id = MenuItemType.Categories, Title =Resx.AppResources.MenuPage_SL32,IconFileName= "categories.png", IsSeparator=false, },
                new HomeMenuItem() {Id = MenuItemType.Tri_des_categories, Title =Resx.AppResources.MenuPage_SL33,IconFileName= "tri_categories.png", IsSeparator=false,},
                new HomeMenuItem() {Id = MenuItemType.Choix_des_categories, Title =Resx.AppResources.MenuPage_SL34, IconFileName= "choix_categories.png", IsSeparator=false,},
                 new HomeMenuItem() {Id = MenuItemType.Unites_mesure, Title =Resx.AppResources.MenuPage_SL35, IconFileName= "unites_mesure.png", IsSeparator=false,},
                 new HomeMenuItem() {Id = MenuItemType.Destinataire, Title =Resx.AppResources.MenuPage_SL36, IconFileName= "destinataires.png", IsSeparator=false,},
                 new HomeMenuItem() {Id = MenuItemType.Backup_Restore, Title =Resx.AppResources.MenuPage_SL37, IconFileName= "backup_restore.png", IsSeparator=false,},
                 new HomeMenuItem() {Id = MenuItemType.FidelityCard, Title =Resx.AppResources.MenuPage_SL38, IconFileName= "Fidelity_card_menu.png", IsSeparator=false,},
               
                new HomeMenuItem() {Id = MenuItemType.Aide, Title =Resx.AppResources.MenuPage_SL39, IconFileName= "aide.png", IsSeparator=true,},
                new HomeMenuItem() {Id = MenuItemType.Parametres, Title =Resx.AppResources.MenuPage_SL40, IconFileName= "parametres.png", IsSeparator=false,},
                new HomeMenuItem() {Id = MenuItemType.About, Title=Resx.AppResources.MenuPage_SL41, IconFileName= "about.png", IsSeparator=false,},
                
             };

            
            ListViewMenu.ItemsSource = menuItems;
            // The first entry is selected before the ItemSelected handler is attached, so this
            // initial selection does not trigger navigation.
            ListViewMenu.SelectedItem = menuItems[0];
            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // SelectedItem becomes null when the selection is cleared, and there is then
                // nothing to navigate to.
                if (e.SelectedItem == null)
                    return;

                // The MenuItemType value is passed to NavigateFromMenu as its underlying integer.
                var id = (int)((HomeMenuItem)e.SelectedItem).Id;
                await RootPage.NavigateFromMenu(id);
            };
        }

     private void ViewCell_Tapped(object sender, EventArgs e)
        {
            // The previously tapped cell's background is reset before the new cell is recorded.
            if (lastCell != null)
                lastCell.View.BackgroundColor = Color.Transparent;

            var viewCell = (ViewCell)sender;

            // A cell without a View is not recorded, so lastCell keeps pointing at the earlier
            // cell.
            if (viewCell.View != null)
            {
                viewCell.View.BackgroundColor = Color.Transparent;
                lastCell = viewCell;
            }
        }

        public void CopyDB(string filename)
        {
            // First throws InvalidOperationException when no embedded resource name contains
            // filename; when several names contain it as a substring, the first one listed is
            // used.
            string CurDBName = Assembly.GetExecutingAssembly().GetManifestResourceNames().First(s => s.Contains(filename));
            using Stream fromStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(CurDBName);

            // The target is the local application data folder plus the bare filename, so it
            // matches App.DB_PATH only when filename equals App.DatabaseName.
            string DB_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), filename);
            // Vérification de la présence de la DB à partir de DB_PATH
            if (!File.Exists(DB_PATH))
            {
                // Ouverture de la DB source CurDBName à l'aide d'un BinaryReader Stream fromStream
                using (var br = new BinaryReader(fromStream))
                {
                    // FileMode.Create is reached only when the file is absent, so an existing
                    // database is never overwritten; the resource stream is still opened and is
                    // disposed when the method ends.
                    using (var bw = new BinaryWriter(new FileStream(DB_PATH, FileMode.Create)))
                    {
                        byte[] docb = new byte[2048];
                        // Boucle while
                        int len;
                        // Read returns the number of bytes actually filled, so a 5000-byte
                        // resource is written as 2048, 2048 and 904 bytes before Read returns 0.
                        while ((len = br.Read(docb, 0, docb.Length)) > 0)
                        {
                            bw.Write(docb, 0, len);
                        }
                    }
                }
            }
        }
    }
}
