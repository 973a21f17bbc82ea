using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Plugin.InputKit.Shared.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArtPanierPage : TabbedPage
    {
        private ListeAchats viewModel; // Pour accès aux propriétés de ListeAchats

        // Accès à la BD : ArtPanier
        private ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();
        private ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();

        // Accès à la BD : Parametre
        private ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        private ReadAllParametreList dbparametre = new ReadAllParametreList();
        private Parametre parametres;

        public ArtPanierPage()
        {
            // InitializeComponent fills Children from the XAML, favourites tab first and articles
            // tab second, so the tab choice below must come after it.
            InitializeComponent();

            // Lecture de la table "ArtPanier" de la BD
            DB_ArtPanierList = dbartpanier.GetAllArtPanier();

            // Affichage de la liste favorite s'il y en a une
            if (DB_ArtPanierList.Where(x => x.NomListe == App.currentListeAchat && x.IsFav == true).Count() != 0)
                CurrentPage = Children[0];
            else
                CurrentPage = Children[1];

            // The tab choice above reads App.currentListeAchat as it stood before this page's view
            // model existed.
            BindingContext = viewModel = new ListeAchats();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.currentListeAchat = ((ListeAchats)BindingContext).NomListe;


            // Lecture de la table "Parametre" de la BD
            DB_ParametreList = dbparametre.GetAllParametre();
            // The Parametre table must hold at least one row, or indexing the first one throws.
            parametres = DB_ParametreList[0];

            ((TabbedPage)this).BarBackgroundColor = Color.FromHex(App.colorChkBox);

            base.OnDisappearing();
        }
    }
}
