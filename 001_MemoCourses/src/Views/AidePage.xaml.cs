/*
 * Shows a tabbed help page whose tab bar uses the app's checkbox colour, and each time it appears
 * resets the shared category and favourite filters to the word for "all" in the user's language.
 * That language comes from the first stored Parametre record. The record is read in the
 * constructor and read again in OnAppearing.
 */
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AidePage : TabbedPage
    {
        ObservableCollection<Parametre> DB_ParametreList;
        ReadAllParametreList dbparametre;
        Parametre parametres = new Parametre();

        public AidePage()
        {
            DB_ParametreList = new ObservableCollection<Parametre>();
            dbparametre = new ReadAllParametreList();
            InitializeComponent();

            DB_ParametreList = dbparametre.GetAllParametre();

            if (DB_ParametreList.Count() != 0)
            {
                parametres = DB_ParametreList[0];
            }

            BarBackgroundColor = Xamarin.Forms.Color.FromHex(App.colorChkBox);
        }

        protected override void OnAppearing()
        {
            // Reloaded so a language change saved after construction is picked up; an empty result
            // keeps the previously held parametres.
            DB_ParametreList = dbparametre.GetAllParametre();

            if (DB_ParametreList.Count() != 0)
            {
                parametres = DB_ParametreList[0];
            }            

            //Liste des filtres
            switch (parametres.Language)
            {
                case "FR":
                    App.CatFilter = "Tout";
                    App.FavFilter = "Tout";
                    break;
                case "IT":
                    App.CatFilter = "Tutto";
                    App.FavFilter = "Tutto";
                    break;
                // Any other language, including a null Language, falls back to English "All".
                default:
                    App.CatFilter = "All";
                    App.FavFilter = "All";
                    break;
            }
            // A wrapping NavigationPage has its own bar, so it is coloured separately from the tab
            // bar.
            if (this.Parent is NavigationPage MaPage)
            {
                MaPage.BarBackgroundColor = Xamarin.Forms.Color.FromHex(App.colorChkBox);
            }
        }
    }
}
