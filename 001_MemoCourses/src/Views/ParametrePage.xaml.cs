/*
 * Loads parameter records when the tabbed page is built and again each time it appears, keeps the
 * first record as the current settings, and colors the tab bar and any enclosing navigation bar
 * with the app's checkbox color.
 */
using MemoCourses.Models;
using MemoCourses.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParametrePage : TabbedPage
    {
        ObservableCollection<Parametre> DB_ParametreList;
        ReadAllParametreList dbparametre;
        /// <summary>
        /// Holds the first loaded record and is reloaded in OnAppearing, so it matches the store
        /// each time the page shows.
        /// </summary>
        Parametre parametres;
        public ParametrePage()
        {
            DB_ParametreList = new ObservableCollection<Parametre>();
            dbparametre = new ReadAllParametreList();
            InitializeComponent();
            DB_ParametreList = dbparametre.GetAllParametre();
            // Requires the store to hold at least one record, because indexing an empty list
            // throws here.
            parametres = DB_ParametreList[0];
            if (this is TabbedPage)
            {
                (this as TabbedPage).BarBackgroundColor = Color.FromHex(App.colorChkBox);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DB_ParametreList = dbparametre.GetAllParametre();
            parametres = DB_ParametreList[0];
            // The navigation bar takes the tab bar's color only when this page is hosted in a
            // NavigationPage.
            if (Parent is NavigationPage)
            {
                (Parent as NavigationPage).BarBackgroundColor = Color.FromHex(App.colorChkBox);
            }
        }


    }
}
