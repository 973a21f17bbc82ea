using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MemoCourses.ViewModels;
using MemoCourses.Models;
using MemoCourses.Views;


namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePage : ContentPage
    {
        /// <summary>
        /// First stored Parametre row, loaded in the constructor; a tap changes its WallpaperName
        /// and saves the same object back.
        /// </summary>
        Parametre parametres;
        /// <summary>
        /// Hex string of the colour chosen by the last tap. It is copied to App.colorChkBox and
        /// passed to the basket colour updates.
        /// </summary>
        string colorChkBox;

        /// <summary>
        /// Replaced in the constructor by the list that GetAllParametre returns, so the empty
        /// collection created here is never read.
        /// </summary>
        ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        ReadAllParametreList dbparametre = new ReadAllParametreList();

        ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ReadAllPanierList dbpanier = new ReadAllPanierList();
        ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();
        ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();

        /// <summary>
        /// Loads the settings, the baskets and the basket articles once, when the page is built,
        /// and then wires the taps. The tap handler later reads these lists only to check them for
        /// null.
        /// </summary>
        public ImagePage()
        {
            InitializeComponent();
            DB_ParametreList = dbparametre.GetAllParametre();
            // Needs at least one stored Parametre row, because an empty collection makes this
            // indexer throw and the page is never built.
            parametres = DB_ParametreList[0];

            ReadAllPanierList dbpanier = new ReadAllPanierList();
            // Stores the baskets in the DB_PanierList field, which the tap handler checks before
            // it recolours basket checkboxes.
            DB_PanierList = dbpanier.GetAllPanier();

            ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();
            // Stores the basket articles in DB_ArtPanierList, which gates the article checkbox
            // update in the same way.
            DB_ArtPanierList = dbartpanier.GetAllArtPanier();
            // Once per page, so each image has one tap recognizer however often the page shows.
            InitializeImages();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reset to 0 every time the page becomes visible, including on returns from other
            // pages, not only on first show.
            App.ctrLang = 0;
        }

        void InitializeImages()
        {
            // Attacher des événements de clic à chaque image
            TapGestureRecognizer tap1 = new TapGestureRecognizer();
            // All six images share one handler, which tells them apart by the file name of the
            // tapped image's source.
            tap1.Tapped += ImageTapped;
            image1.GestureRecognizers.Add(tap1);
            TapGestureRecognizer tap2 = new TapGestureRecognizer();
            tap2.Tapped += ImageTapped;
            image2.GestureRecognizers.Add(tap2);
            TapGestureRecognizer tap3 = new TapGestureRecognizer();
            tap3.Tapped += ImageTapped;
            image3.GestureRecognizers.Add(tap3);
            TapGestureRecognizer tap4 = new TapGestureRecognizer();
            tap4.Tapped += ImageTapped;
            image4.GestureRecognizers.Add(tap4);
            TapGestureRecognizer tap5 = new TapGestureRecognizer();
            tap5.Tapped += ImageTapped;
            image5.GestureRecognizers.Add(tap5);
            TapGestureRecognizer tap6 = new TapGestureRecognizer();
            tap6.Tapped += ImageTapped;
            image6.GestureRecognizers.Add(tap6);
        }

        /// <summary>
        /// The event is async void, so an exception from the awaited save cannot reach the caller.
        /// The sender is cast to Image because only the six images have this recognizer.
        /// </summary>
        async void ImageTapped(object sender, EventArgs e)
        {
            
            // Only a file-based source gives a file name. If the source is anything else, nothing
            // is saved or recoloured, but the main page is still rebuilt at the end.
            if (((Xamarin.Forms.Image)sender).Source is FileImageSource image)
            {
                string imageName = image.File;
                App.imagename = image.File;
                parametres.WallpaperName = image.File;

               
                // The save is awaited before any colour changes, so the choice is stored before
                // the bar and checkboxes are updated.
                await App.Database.SaveParametreAsync(parametres);

                // The bar colours and checkbox updates need the page's direct parent to be a
                // NavigationPage. Without one, only the wallpaper name is saved.
                NavigationPage parent = this.Parent as NavigationPage;
                if (parent != null)
                {
                    // Example: tapping wallpapers_3.png sets the bar to #09506B and stores
                    // "#09506B" as the checkbox colour. Any other name falls through to default.
                    switch (imageName)
                    {
                        case "wallpapers_2.png":

                            parent.BarBackgroundColor = Color.FromHex("#455F60");
                            App.barBackgroundColor = Color.FromHex("#455F60");
                            colorChkBox = "#455F60";
                            App.colorChkBox = colorChkBox;
                            parent.BarTextColor = Color.White;
                            break;
                        case "wallpapers_3.png":
                            
                            parent.BarBackgroundColor = Color.FromHex("#09506B");
                            App.barBackgroundColor = Color.FromHex("#09506B");
                            colorChkBox = "#09506B";
                            App.colorChkBox = colorChkBox;
                            parent.BarTextColor = Color.White;
                            break;
                        case "wallpapers_4.png":
                            
                            parent.BarBackgroundColor = Color.FromHex("#725702");
                            App.barBackgroundColor = Color.FromHex("#725702");
                            colorChkBox = "#725702";
                            App.colorChkBox = colorChkBox;
                            parent.BarTextColor = Color.White;
                            break;
                        case "wallpapers_6.png":
                            
                            parent.BarBackgroundColor = Color.FromHex("#424242");
                            App.barBackgroundColor = Color.FromHex("#424242");
                            colorChkBox = "#424242";
                            App.colorChkBox = colorChkBox;
                            parent.BarTextColor = Color.White;
                            break;
                        // The default gives the same colour as wallpapers_2.png, so unlisted
                        // images share it.
                        default:
                            
                            parent.BarBackgroundColor = Color.FromHex("#455F60");
                            App.barBackgroundColor = Color.FromHex("#455F60");
                            colorChkBox = "#455F60";
                            App.colorChkBox = colorChkBox;
                            parent.BarTextColor = Color.White;
                            break;
                    }

                    DatabaseHelperClass dbH = new DatabaseHelperClass();
                    // This only tests for null. An empty basket list still passes, so the update
                    // runs whenever the list object exists.
                    if(DB_PanierList != null)
                    {
                        dbH.ChangeColorChkBoxPanier(colorChkBox);
                    }
                    if (DB_ArtPanierList != null)
                    {
                        dbH.ChangeColorChkBoxArtPanier(colorChkBox);
                    }
                    
                }
            }
            
            // This runs after every tap, matched or not. It queues a swap of the application's
            // root for a new MainPage, which drops the current page stack, this page included.
            Application.Current.MainPage.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                // Cela forcera le rechargement de la page d'accueil
                Application.Current.MainPage = new MainPage();
            });
        }

    }
}
