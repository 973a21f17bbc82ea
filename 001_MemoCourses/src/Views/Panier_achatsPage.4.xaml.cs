using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using ButtonCircle.FormsPlugin.Abstractions;
using ButtonCircle.FormsPlugin.Abstractions.Enums;
using MemoCourses.Helpers;
using MemoCourses.Services;
using Syncfusion.Data;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Panier_achatsPage : ContentPage
    {
        #region Initialisation

        private DataService _dataService = new DataService();
        /// <summary>
        /// The cast throws if Application.Current is not an App.
        /// </summary>
        private App app = (App)Application.Current;

        // Gérer le rafraichissement de la ListView
        public event PropertyChangedEventHandler PropertyChanged;

        public Panier_achatsPage()
        {
            InitializeComponent();
            // Every new instance of the page clears the stored history path.
            App.path_Historique_Panier = null;
        }

        protected override async void OnAppearing()
        {
            // When Salarie is 0, the share item stays in the toolbar but is blanked and disabled.
            if (app._userInfo.Salarie == 0) {
                IconShare.IsEnabled = false;
                IconShare.Text = "";
            } else {
                IconShare.Text = "Partager";
                IconShare.IsEnabled = true;
            }

            base.OnAppearing();
            int code = await CheckConnection();
            // When Names is null, the list source and the warning flags are left as they were.
            if (MainMasterPage.Names != null) {
                var temp = MainMasterPage.Names;
                // A non-empty cart takes priority and hides every warning, whatever Names holds.
                if (PanierAchatsManager.Instance.PanierAchats.Count > 0) {
                    PanierListView.ItemsSource = PanierAchatsManager.Instance.GetPurshasesByFamilyNames();
                    //On format les résultats en fonction du contenu des familles de produits
                    MainMasterPageListView.NombreAffiche = 1;
                    MainMasterPageListView.Modulo = 7;
                    MainMasterPageListView.SetNbAffichageModulo();

                    PanierListView.IsVisible = true;
                    ImgListEmpty.IsVisible = false;
                    AdvertListEmpty1.IsVisible = false;
                    ImgCartFull.IsVisible = false;
                    AdvertCartFull.IsVisible = false;
                }
                else if (temp.Count == 0 ||
                         (temp.Count == 1 && !App.SelectedProducts.Contains(App.CurrentEvent))) {
                    ImgListEmpty.IsVisible = true;
                    AdvertListEmpty1.IsVisible = true;
                    AdvertListEmpty2.IsVisible = false;

                    TextFavEmptyL1.IsVisible = true;
                    TextFavEmptyL2.IsVisible = true;
                    // temp is the same list object as MainMasterPage.Names, so clearing it empties
                    // the shared list, and the next appearance takes the Count == 0 branch.
                    temp.Clear();
                }
            }
            var t = PanierListView.ItemTemplate.CreateContent();

            if (app._userInfo.Salarie == 0) {
                // The update has no WHERE clause, so it sets reglé=1 on every row of clsCommun.
                // This is the same value the lock handlers write.
                await app._cnxsqlite.db.ExecuteAsync("update clsCommun set reglé=1;");
                swipeHelpDelete.IsEnabled = false;
                swipeHelpEdit.IsEnabled = false;
                TextFavEmptyL2.Text = "Panier_achatsPage_Avert05_Client";
                // The total is only filled when Salarie is 0. Otherwise totalAchats keeps the
                // empty text set in InitializeComponent.
                totalAchats.SetValue(Label.TextProperty, await PanierAchatsManager.Instance.GetTotalPurshases());
            } else {
                TextFavEmptyL2.Text = "Panier_achatsPage_Avert05";
            }

            // Salarie is nullable. Null opens the history page modally over this one, and 0 is
            // handled as a separate case above.
            if (app._userInfo.Salarie == null) {
                HistoriqueAchatsPage historiqueAchatsPage = new HistoriqueAchatsPage();
                await Navigation.PushModalAsync(historiqueAchatsPage);
            }
        }

        #endregion

        #region MiseEnPage

        private ToolbarItem IconShare;
        private ToolbarItem Fidelity_card;
        private Xamarin.Forms.ListView PanierListView;
        private Image ImgListEmpty;
        private Label AdvertListEmpty1;
        private Label AdvertListEmpty2;
        private Image ImgCartFull;
        private Label AdvertCartFull;
        private Label TextFavEmptyL1;
        private Label TextFavEmptyL2;
        private CircleButton CircleBtnLock;
        private Label totaltxt;
        private Label totalAchats;
        private Label devisetxt;
        private Image fondAI;
        private CircleButton CircleBtnUnLock;
        private Image swipeHelpEdit;
        private Label deleteHelpScreenText;
        private Image swipeHelpDelete;
        private Label deleteHelpScreenText2;
        private Button btnDeleteHelpScreen;

        /// <summary>
        /// The pages are built in code. Inside each Grid, later children are drawn above earlier
        /// ones, so overlayGrid, added last to mainGrid, covers the list and the warnings.
        /// </summary>
        private void InitializeComponent()
        {
            SetBinding(TitleProperty, Translate("Panier_achatsPage_Titre"));

            // Barre d'outils
            IconShare = new ToolbarItem { IconImageSource = "Share.png" };
            IconShare.Clicked += IconShare_Clicked;
            ToolbarItems.Add(IconShare);

            Fidelity_card = new ToolbarItem { IconImageSource = "Fidelity_card.png" };
            Fidelity_card.Clicked += Fidelity_card_Clicked;
            ToolbarItems.Add(Fidelity_card);

            ToolbarItems.Add(CreateMenuItem("Panier_achatsPage_Menu01", menuEmptyAll_Clicked));
            ToolbarItems.Add(CreateMenuItem("Panier_achatsPage_Menu09", menuPlaceAllinCart_Clicked));
            ToolbarItems.Add(CreateMenuItem("Panier_achatsPage_Menu02", menuAddFavoris_Clicked));
            ToolbarItems.Add(CreateMenuItem("Panier_achatsPage_Menu05", menuLockScreen_Clicked));
            ToolbarItems.Add(CreateMenuItem("Panier_achatsPage_Menu06", menuUnLockScreen_Clicked));

            Resources.Add("ImageConverter", new ViewModels.ImageConverter());

            // Liste des achats
            PanierListView = new Xamarin.Forms.ListView(ListViewCachingStrategy.RecycleElement) {
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                Margin = new Thickness(0, 0, 0, 60),
                VerticalOptions = LayoutOptions.FillAndExpand,
                GroupHeaderTemplate = new DataTemplate(CreateGroupHeaderCell),
                ItemTemplate = new DataTemplate(CreateItemCell),
                Footer = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Children = {
                        new Label { Text = " " },
                        new Label { Text = " " },
                        new Label { Text = " " }
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(PanierListView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(PanierListView, new Rectangle(0, 0, 1, 1));

            // Avertissements panier vide / plein
            ImgListEmpty = CreateOverlayImage("Avertissement_7.png", 0.7);
            AdvertListEmpty1 = CreateWarningLabel("Panier_achatsPage_Avert01", new Thickness(0, -30, 0, 0));
            AdvertListEmpty2 = CreateWarningLabel("Panier_achatsPage_Avert02", new Thickness(0, 30, 0, 0));
            ImgCartFull = CreateOverlayImage("Avertissement_6.png", 0.7);
            AdvertCartFull = CreateWarningLabel("Panier_achatsPage_Avert03", new Thickness(0));
            TextFavEmptyL1 = CreateWarningLabel("Panier_achatsPage_Avert04", new Thickness(0, -30, 0, 0));
            TextFavEmptyL2 = CreateWarningLabel("Panier_achatsPage_Avert05", new Thickness(0, 30, 0, 0));

            var warningGrid = new Grid {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = {
                    ImgListEmpty,
                    AdvertListEmpty1,
                    AdvertListEmpty2,
                    ImgCartFull,
                    AdvertCartFull,
                    TextFavEmptyL1,
                    TextFavEmptyL2
                }
            };

            // Bouton d'ajout de tout le catalogue
            var addButton = new CircleButton {
                FontIcon = Fonts.Material,
                Icon = "add",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                TextColor = Color.White,
                HeightRequest = 60,
                WidthRequest = 60,
                CornerRadius = 30,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 20, 40),
                BackgroundColor = Color.FromHex("#5E91FF")
            };
            addButton.Clicked += FabBtnAdd_clicked;
            SetBottomRightPosition(addButton);

            CircleBtnLock = CreateLockButton("md-lock", Color.IndianRed);
            CircleBtnLock.Clicked += CircleBtnLock_clicked;

            // Total des achats
            totaltxt = CreateTotalLabel(75);
            totaltxt.SetBinding(Label.TextProperty, Translate("Panier_achatsPage_L01"));
            totalAchats = CreateTotalLabel(145);
            totalAchats.Text = "";
            devisetxt = CreateTotalLabel(210);
            devisetxt.Text = " €";

            // Ecran de verrouillage et d'aide
            fondAI = CreateOverlayImage("FondProgressRing.png", 0.8);

            CircleBtnUnLock = CreateLockButton("md-lock-open", Color.Green);
            CircleBtnUnLock.Clicked += CircleBtnUnLock_clicked;

            swipeHelpEdit = CreateOverlayImage("SwipeHelpEdit.png", 0.8);
            deleteHelpScreenText = CreateHelpLabel("Panier_achatsPage_L05");
            swipeHelpDelete = CreateOverlayImage("SwipeHelpDelete.png", 0.8);
            deleteHelpScreenText2 = CreateHelpLabel("Panier_achatsPage_L05");

            btnDeleteHelpScreen = new Button {
                IsVisible = false,
                Margin = new Thickness(0, 20, 0, 20),
                HorizontalOptions = LayoutOptions.Center,
                Text = "OK"
            };
            btnDeleteHelpScreen.Clicked += btnDeleteHelpScreen_Clicked;

            var overlayGrid = new Grid {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = {
                    fondAI,
                    CircleBtnUnLock,
                    new Grid {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        Children = { swipeHelpEdit }
                    },
                    new Grid {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        Children = { deleteHelpScreenText }
                    },
                    new Grid {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        Children = { swipeHelpDelete }
                    },
                    new Grid {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        Children = { deleteHelpScreenText2 }
                    },
                    new Grid {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.End,
                        Children = { btnDeleteHelpScreen }
                    }
                }
            };

            var mainGrid = new Grid {
                Children = {
                    PanierListView,
                    warningGrid,
                    addButton,
                    CircleBtnLock,
                    totaltxt,
                    totalAchats,
                    devisetxt,
                    overlayGrid
                }
            };
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 1, 1, 1));

            Content = new AbsoluteLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { mainGrid }
            };
        }

        /// <summary>
        /// Returns a binding rather than a string, so bound text follows the value
        /// TranslateExtension binds to.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            IMarkupExtension<BindingBase> extension = new TranslateExtension { Text = key };
            return extension.ProvideValue(null);
        }

        /// <summary>
        /// Secondary items go into the overflow menu rather than onto the toolbar.
        /// </summary>
        private static ToolbarItem CreateMenuItem(string key, EventHandler clicked)
        {
            var item = new ToolbarItem { Order = ToolbarItemOrder.Secondary };
            item.SetBinding(MenuItem.TextProperty, Translate(key));
            item.Clicked += clicked;
            return item;
        }

        /// <summary>
        /// Overlays start hidden. Aspect.Fill stretches the image to its cell and ignores its
        /// ratio.
        /// </summary>
        private static Image CreateOverlayImage(string source, double opacity)
        {
            return new Image {
                Opacity = opacity,
                IsVisible = false,
                Aspect = Aspect.Fill,
                Source = source
            };
        }

        private static Label CreateWarningLabel(string key, Thickness margin)
        {
            var label = new Label {
                IsVisible = false,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White,
                FontAttributes = FontAttributes.Italic,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = margin
            };
            label.SetBinding(Label.TextProperty, Translate(key));
            return label;
        }

        /// <summary>
        /// The left margin lays the three total labels out in a row: the caption at 75, the amount
        /// at 145 and the currency at 210.
        /// </summary>
        private static Label CreateTotalLabel(double left)
        {
            var label = new Label {
                Margin = new Thickness(left, 0, 0, 20),
                VerticalOptions = LayoutOptions.End,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                IsVisible = false
            };
            SetBottomRightPosition(label);
            return label;
        }

        private static Label CreateHelpLabel(string key)
        {
            var label = new Label {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(20, 0, 20, 80),
                IsVisible = false,
                TextColor = Color.White,
                FontFamily = "Comic Sans MS",
                FontAttributes = FontAttributes.Italic,
                FontSize = 16
            };
            label.SetBinding(Label.TextProperty, Translate(key));
            return label;
        }

        /// <summary>
        /// Both lock buttons share one size, margin and position, so they overlap. The lock
        /// handlers keep only one of them visible at a time.
        /// </summary>
        private static CircleButton CreateLockButton(string icon, Color color)
        {
            var button = new CircleButton {
                FontIcon = Fonts.Material,
                Icon = icon,
                IsVisible = false,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                TextColor = Color.White,
                HeightRequest = 30,
                WidthRequest = 30,
                CornerRadius = 30,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 110, 55),
                BackgroundColor = color
            };
            SetBottomRightPosition(button);
            return button;
        }

        private static void SetBottomRightPosition(View view)
        {
            AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(view, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
        }

        #endregion

        #region EnregistrementGlobal

        /// <summary>
        /// This depends on the template shape: the SwipeItem's parent must be a Grid whose second
        /// child is a Label bound to Models.Products. Any other shape throws an
        /// InvalidCastException.
        /// </summary>
        private void swipeButtonEdit(System.Object sender, EventArgs e)
        {
            // recup du filename et du nomBasename
            var lastStep = ((SwipeItem)sender).Parent;
            var newstep = ((Grid)lastStep).Children;
            var thelastStep = ((Label)newstep[1]).BindingContext;
            Models.Products temp = (Models.Products)thelastStep;
            var filename = temp.ID;
            var mybasePic = temp.Thumbnail;
        }

        private void stockpurchasefiltring(System.Object sender, EventArgs e)
        {
            // The save is started and not awaited, so a failure does not reach this handler.
            _ = PanierAchatsManager.Instance.SavePurshases();
        }

        private async void LaunchShareFunction()
        {
            // Recuperation des informations à imprimer
            var file = await _dataService.CheckExistAndCreatePurchasedPDF();

            // A null file means there is nothing to show, and no page is pushed.
            if (file != null) {
                // Affichage dans la fenetre modale
                await Navigation.PushModalAsync(new PdfViewPage(file));
            }
        }

        #endregion

        #region EventBarrecherhceCrypter

        /// <summary>
        /// Returns 0 without calling the web service when offline. Callers cannot tell that apart
        /// from a server code of 0.
        /// </summary>
        async Task<int> CheckConnection()
        {
            if (TypeconnectionVerif.IsConnected) {
                int code = await ((App)Application.Current)._clientWS.UpdateCheckWebSite(
                    app._userInfo.mail, app._userInfo.mdp512, app._userInfo.Salarie);
                return code;
            } else {
                return 0;
            }
        }

        #endregion

        #region ToolBar

        // Partage du catalogue courant en pdf/email
        async void IconShare_Clicked(System.Object sender, System.EventArgs e)
        {
            // Sharing needs a connection and a code of 0. Every other case shows the same
            // online-only alert.
            if (TypeconnectionVerif.IsConnected) {
                int code = await CheckConnection();

                if (code == 0) {
                    LaunchShareFunction();
                } else {
                    await DisplayAlert(Helpers.UIStrings.Get("AlertPdfShareOnline"), "", "OK");
                }
            } else {
                await DisplayAlert(Helpers.UIStrings.Get("AlertPdfShareOnline"), "", "OK");
            }
        }

        // Supprimer les produits/articles du panier
        private void menuEmptyAll_Clicked(System.Object sender, System.EventArgs e)
        {
            ImgListEmpty.IsVisible = true;
            AdvertListEmpty1.IsVisible = true;
            AdvertListEmpty2.IsVisible = false;

            ImgCartFull.IsVisible = false;
            AdvertCartFull.IsVisible = false;

            TextFavEmptyL1.IsVisible = true;
            TextFavEmptyL2.IsVisible = true;

            // on vide le panier
            PanierAchatsManager.Instance.PanierAchats.Clear();
            App.SelectedProducts.Clear();
            // The save task is discarded, so the handler carries on before the save finishes.
            PanierListView.ItemsSource = PanierAchatsManager.Instance.GetPurshasesByFamilyNames();
            // on sauvegarde l'état de notre liste
            _ = PanierAchatsManager.Instance.SavePurshases();
            // on vide la variable des produits

            App.TempList = new List<object>();
            PanierListView.RefreshView();
            // Resets the shared counter so MainMasterPageListView starts again from an empty cart.
            MainMasterPageListView.count = 0;
        }

        // Mise au panier d'achats de l'ensemble d'un catalogue
        async void menuPlaceAllinCart_Clicked(System.Object sender, System.EventArgs e)
        {
            // The awaited insert must finish before regrouping, or the list would not show the
            // added products.
            await PanierAchatsManager.Instance.TriplicatePurshases();

            PanierListView.ItemsSource = PanierAchatsManager.Instance.GetPurshasesByFamilyNames();
            PanierListView.RefreshView();
        }

        // Ajout des favoris
        void menuAddFavoris_Clicked(System.Object sender, System.EventArgs e)
        {
            // All warnings are hidden before the favourites flow takes over the page.
            ImgListEmpty.IsVisible = false;
            AdvertListEmpty1.IsVisible = false;
            AdvertListEmpty2.IsVisible = false;

            ImgCartFull.IsVisible = false;
            AdvertCartFull.IsVisible = false;

            TextFavEmptyL1.IsVisible = false;
            TextFavEmptyL2.IsVisible = false;
            ViewModels.FavoritesViewModels test = new ViewModels.FavoritesViewModels();
            test.nav = Navigation;

            // Neither task is awaited. ViewButtonEvent starts as soon as InitializeFav reaches its
            // first await, and exceptions from either task are not seen here.
            _ = test.InitializeFav();
            _ = test.ViewButtonEvent();
        }

        // Verrou barré
        private async void menuLockScreen_Clicked(System.Object sender, System.EventArgs e)
        {
            // isLocked is set before the first await, so a second click while the ring or the
            // database update is running is ignored. Each step has its own try, so a failure in
            // one step does not skip the steps after it.
            if (!isLocked) {
                // AI locked
                isLocked = true;

                // Buttons visibility
                try {
                    CircleBtnUnLock.IsVisible = true;
                    CircleBtnLock.IsVisible = false;
                }
                catch {
                }

                // Progress ring
                try {
                    await ActivityIndicatorsParent();
                }
                catch {
                }

                // Save state
                try {
                    await app._cnxsqlite.db.ExecuteAsync("update clsCommun set reglé=1;");
                }
                catch {
                }
            }
        }

        // Verrou ouvert
        private async void menuUnLockScreen_Clicked(System.Object sender, System.EventArgs e)
        {
            if (isLocked) {
                // AI unlocked
                isLocked = false;

                // Buttons visibility
                try {
                    CircleBtnLock.IsVisible = true;
                    CircleBtnUnLock.IsVisible = false;
                }
                catch {
                }

                // Progress ring
                try {
                    await ActivityIndicatorsChildren();
                }
                catch {
                }

                // Save state
                try {
                    await app._cnxsqlite.db.ExecuteAsync("update clsCommun set reglé=0;");
                }
                catch {
                }
            }
        }

        #endregion

        #region BoutonPage

        // Ajout de tous les produits du catalogue au panier
        async void FabBtnAdd_clicked(System.Object sender, System.EventArgs e)
        {
            // These are the same steps as menuPlaceAllinCart_Clicked.
            await PanierAchatsManager.Instance.TriplicatePurshases();
            PanierListView.ItemsSource = PanierAchatsManager.Instance.GetPurshasesByFamilyNames();
            PanierListView.RefreshView();
        }

        // Verrou barré
        private async void CircleBtnLock_clicked(System.Object sender, System.EventArgs e)
        {
            // These are the same steps as menuLockScreen_Clicked. Change both handlers together,
            // or the button and the menu will leave different states.
            if (!isLocked) {
                // AI locked
                isLocked = true;

                // Buttons visibility
                try {
                    CircleBtnUnLock.IsVisible = true;
                    CircleBtnLock.IsVisible = false;
                }
                catch {
                }

                // Progress ring
                try {
                    await ActivityIndicatorsParent();
                }
                catch {
                }

                // Save state
                try {
                    await app._cnxsqlite.db.ExecuteAsync("update clsCommun set reglé=1;");
                }
                catch {
                }
            }
        }

        // Verrou ouvert
        private async void CircleBtnUnLock_clicked(System.Object sender, System.EventArgs e)
        {
            // These are the same steps as menuUnLockScreen_Clicked, with reglé set back to 0.
            if (isLocked) {
                // AI unlocked
                isLocked = false;

                // Buttons visibility
                try {
                    CircleBtnLock.IsVisible = true;
                    CircleBtnUnLock.IsVisible = false;
                }
                catch {
                }

                // Progress ring
                try {
                    await ActivityIndicatorsChildren();
                }
                catch {
                }

                // Save state
                try {
                    await app._cnxsqlite.db.ExecuteAsync("update clsCommun set reglé=0;");
                }
                catch {
                }
            }
        }

        #endregion
    }
}
