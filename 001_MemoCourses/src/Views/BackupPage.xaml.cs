/*
 * Loads the Parametre table when the page is built and again each time it appears, keeping its
 * first row, and colours the tab bar and then any enclosing navigation bar from the hex value in
 * App.colorChkBox.
 */
using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackupPage : TabbedPage
    {
        // DataSource : Table "Parametre"
        private ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        private ReadAllParametreList dbparametre = new ReadAllParametreList();

        private Parametre parametres;

        public BackupPage()
        {
            InitializeComponent();

            // Lecture de la table "Parametre"
            DB_ParametreList = dbparametre.GetAllParametre();

            // Indexing [0] needs the table to hold at least one row; an empty table throws here.
            parametres = DB_ParametreList[0];

            ((TabbedPage)this).BarBackgroundColor = Color.FromHex(App.colorChkBox);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Lecture de la table "Parametre"
            DB_ParametreList = dbparametre.GetAllParametre();

            // Reading again on each appearance picks up rows changed since construction.
            parametres = DB_ParametreList[0];

            // The navigation bar is recoloured only when this page sits directly inside a
            // NavigationPage; otherwise this step is skipped.
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = Color.FromHex(App.colorChkBox);
            }
        }
    }
}
