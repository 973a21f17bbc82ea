using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MemoCourses.Views;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using MemoCourses.Helpers;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using Plugin.InputKit.Shared.Controls;
using Syncfusion.ListView.XForms;
using Xamarin.Forms.Internals;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(refresh), "refresh")]
     
    public partial class ListeAchatsPage : ContentPage, INotifyPropertyChanged
    {


        public ListeAchatsPage()
        {
            InitializeComponent();

            Title = AppResources.ListeAchatsPage_Titre;
            // This copies the saved order for positions 0 to ListSize - 1 into ListSort, keyed by
            // position.
            for(int userpref=0;userpref<UserPreference.ListSize;userpref++)
            {
                ListSort.Add(userpref, UserPreference.ListOrder[userpref]);
            }

            // Reading NumeroImg comes straight from the stored preference; writing it also
            // persists the value.
            NumeroImg = UserPreference.ArrierePlan;
            // The background file name is built from its number, so background 3 gives
            // "Fond_3.png". This replaces the default image set while the page was being built,
            // which is why it must run after InitializeComponent.
            wallpaperImage.Source = $"Fond_{NumeroImg}.png";

            Advert.IsVisible = false;
            // A new view model is created for each page instance. The handlers below cast
            // BindingContext back to this type.
            BindingContext = new ListeAchatsViewModel();
        }


        #region Mise en page

        private ListeAchatsPage BrowseAchatPage;
        private ToolbarItem ListeAchatsSort;
        private ToolbarItem ListeAchatsClearCart;
        private ToolbarItem ListeAchatsAdded;
        private Image wallpaperImage;
        private ListView ListeAchatsListView;
        private Label titretotaltxt;
        private Label totaltxt;
        private Label totalListes;
        private Label devisetxt;
        private Label totalPanierstxt;
        private Label totalPaniers;
        private Label devisepaniertxt;
        private Image Advert;
        private Label AdvertText1;
        private Label AdvertText2;
        private ActivityIndicator actvIndic;

        private void InitializeComponent()
        {
            BrowseAchatPage = this;
            SetBinding(TitleProperty, Translate("ListeAchatsPage_Titre"));

            var selectedFrameStyle = new Style(typeof(Frame));
            selectedFrameStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10) });
            selectedFrameStyle.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 10f });
            var pageStyles = new ResourceDictionary();
            pageStyles.Add("SelectedFrameStyle", selectedFrameStyle);
            Resources.Add("ImageConverterList", new ImageConverter());
            Resources.Add(pageStyles);

            ListeAchatsSort = new ToolbarItem { IconImageSource = "tri_listes.png" };
            ListeAchatsSort.Clicked += ListeAchatsSort_Clicked;
            ToolbarItems.Add(ListeAchatsSort);

            ListeAchatsClearCart = new ToolbarItem { IconImageSource = "Vider_panier.png" };
            ListeAchatsClearCart.Clicked += ListeAchatsClearCart_Clicked;
            ToolbarItems.Add(ListeAchatsClearCart);

            ListeAchatsAdded = new ToolbarItem { IconImageSource = "plus.png" };
            ListeAchatsAdded.Clicked += ListeAchatsAdded_Clicked;
            ToolbarItems.Add(ListeAchatsAdded);

            ToolbarItems.Add(CreateMenuItem("ListeAchatsPage_Menu1", Save_TotalCart));
            ToolbarItems.Add(CreateMenuItem("ListeAchatsPage_Menu2", View_TotalCart));
            ToolbarItems.Add(CreateMenuItem("ListeAchatsPage_Menu2A", Change_WallPapers));

            var mainGrid = new Grid();
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 1, 1, 1));

            wallpaperImage = new Image { Source = "wallpapers.png", Aspect = Aspect.AspectFill };
            mainGrid.Children.Add(wallpaperImage);

            ListeAchatsListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                Margin = new Thickness(10, 5, 10, 80),
                SeparatorColor = Color.FromHex("#455F60"),
                SeparatorVisibility = SeparatorVisibility.Default,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            ListeAchatsListView.ItemSelected += ListeAchatsListView_ItemSelected;
            ListeAchatsListView.ItemTemplate = new DataTemplate(LoadDataTemplate);
            var listFooter = new StackLayout { Orientation = StackOrientation.Vertical };
            listFooter.Children.Add(new Label { Text = " " });
            listFooter.Children.Add(new Label { Text = " " });
            listFooter.Children.Add(new Label { Text = " " });
            ListeAchatsListView.Footer = listFooter;
            mainGrid.Children.Add(ListeAchatsListView);

            titretotaltxt = CreateTotalLabel(new Thickness(0, 0, 0, 50));
            titretotaltxt.HorizontalOptions = LayoutOptions.Center;
            titretotaltxt.SetBinding(Label.TextProperty, Translate("ListeAchatsPage_L02"));
            mainGrid.Children.Add(titretotaltxt);

            totaltxt = CreateTotalLabel(new Thickness(50, 0, 0, 20));
            totaltxt.SetBinding(Label.TextProperty, Translate("ListeAchatsPage_L03"));
            mainGrid.Children.Add(totaltxt);

            totalListes = CreateTotalLabel(new Thickness(120, 0, 0, 20));
            totalListes.Text = "";
            mainGrid.Children.Add(totalListes);

            devisetxt = CreateTotalLabel(new Thickness(175, 0, 0, 20));
            devisetxt.Text = " €";
            mainGrid.Children.Add(devisetxt);

            totalPanierstxt = CreateTotalLabel(new Thickness(210, 0, 0, 20));
            totalPanierstxt.SetBinding(Label.TextProperty, Translate("ListeAchatsPage_L04"));
            mainGrid.Children.Add(totalPanierstxt);

            totalPaniers = CreateTotalLabel(new Thickness(280, 0, 0, 20));
            totalPaniers.Text = "53,80";
            mainGrid.Children.Add(totalPaniers);

            devisepaniertxt = CreateTotalLabel(new Thickness(335, 0, 0, 20));
            devisepaniertxt.Text = " €";
            mainGrid.Children.Add(devisepaniertxt);

            var advertGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Advert = new Image
            {
                Opacity = 0.7,
                IsVisible = false,
                Aspect = Aspect.Fill,
                Source = "Avertissement_6.png"
            };
            advertGrid.Children.Add(Advert);
            AdvertText1 = CreateAdvertLabel("ListeAchatsPage_Avert1", new Thickness(0, -30, 0, 0));
            advertGrid.Children.Add(AdvertText1);
            AdvertText2 = CreateAdvertLabel("ListeAchatsPage_Avert2", new Thickness(0, 30, 0, 0));
            advertGrid.Children.Add(AdvertText2);
            mainGrid.Children.Add(advertGrid);

            actvIndic = new ActivityIndicator
            {
                IsRunning = false,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 60,
                WidthRequest = 60
            };
            AbsoluteLayout.SetLayoutFlags(actvIndic, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(actvIndic, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            mainGrid.Children.Add(actvIndic);

            var rootLayout = new AbsoluteLayout();
            rootLayout.Children.Add(mainGrid);
            Content = rootLayout;
        }

        private static BindingBase Translate(string key)
        {
            // The translate extension is asked for its binding with a null service provider, so
            // each key becomes an ordinary binding.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static ToolbarItem CreateMenuItem(string textKey, EventHandler clicked)
        {
            // Secondary items appear in the overflow menu rather than as toolbar icons.
            var item = new ToolbarItem { Order = ToolbarItemOrder.Secondary };
            item.SetBinding(MenuItem.TextProperty, Translate(textKey));
            item.Clicked += clicked;
            return item;
        }

        private static Label CreateTotalLabel(Thickness margin)
        {
            var label = new Label
            {
                Margin = margin,
                VerticalOptions = LayoutOptions.End,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.None,
                TextColor = Color.Green,
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.PositionProportional);
            // Proportional bounds of (1, 1) pin every total label to the bottom-right corner. Only
            // their margins separate them from one another.
            AbsoluteLayout.SetLayoutBounds(label, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            return label;
        }

        private static Label CreateAdvertLabel(string textKey, Thickness margin)
        {
            var label = new Label
            {
                IsVisible = false,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White,
                FontAttributes = FontAttributes.Italic,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = margin
            };
            label.SetBinding(Label.TextProperty, Translate(textKey));
            return label;
        }

        #endregion


        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ListeAchatsViewModel).OnAppearing();
        }

        private async void Save_TotalCart(object sender, EventArgs e)
        {

            // The finally block turns the busy indicator off even if saving throws.
            try
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning=true;
                 
                // An empty cart skips the whole save, but the finally block still resets the
                // indicator.
                if ((BindingContext as ListeAchatsViewModel).ShoppingCartList.Count >0)
                {

                    Views.NomListe TitreListe = new Views.NomListe(shopList.ListTitle);
                    TitreListe.WhenPopuped();
                    // The stored list is emptied before it is refilled, so items from an earlier
                    // save do not carry over.
                    shopList.ListItems.Clear();
                    int t = 0;
                    foreach (var itemlist in (BindingContext as ListeAchatsViewModel).ShoppingCartList)
                    {
                        // Only entries with a null ErrorRef are saved. The id counter only
                        // advances for saved entries, so ids stay contiguous: with three entries
                        // where the middle one has an ErrorRef, the saved ids are 0 and 1.
                        if(itemlist.ErrorRef==null)
                        shopList.ListItems.Add(new ItemInList { id = t++, ItemPrice = itemlist.price, ItemQuantity = itemlist.quantity, ItemUnitQuantity=itemlist.unitQuantity, Selected = itemlist.isChecked, ItemReference = itemlist.ObjId, libellearticle = itemlist.Libelle });
                    }
                    // The name dialog is pushed modally first, then the topmost popup is popped.
                    await Shell.Current.Navigation.PushModalAsync(TitreListe);
                    await PopupNavigation.Instance.PopAsync();
                    

                }

            }

            finally
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning=false;
            }

        }

        private async void View_TotalCart(object sender, EventArgs e)
        {

            try
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning=true;

                Views.ListeGet TitreListe = new Views.ListeGet();
                await Shell.Current.Navigation.PushModalAsync(TitreListe);
                await PopupNavigation.Instance.PopAsync();


            }

            finally
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning=false;
            }

        }

        private async void Change_WallPapers(object sender, EventArgs e)
        {

            try
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning = true;
                await Shell.Current.GoToAsync(nameof(FondEcranListes),true);
            }

            finally
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning = false;
            }

        }

        private async void ListeAchatsSort_Clicked(object sender, EventArgs e)
        {
            try
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning=true;
                // The boolean is interpolated into the query string, so it reaches the sort page
                // as the text "True".
                await Shell.Current.GoToAsync($"{nameof(SortPage)}?isListeAchat={true}", true);
             }

            finally
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning=false;
            }
        }

        async void ListeAchatsAdded_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning=true;
                // The products page receives "ListeAchats" as its origin.
                await Shell.Current.GoToAsync($"{nameof(ChooseProdLists)}?fromItem={"ListeAchats"}", true);


            }

            finally
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning=false;
            }
        }

        async void ListeAchatsClearCart_Clicked(Object sender, EventArgs e)
        {
            try
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning=true;
                // MaxLigne and NumeroTri are reset before the emptiness check, so they change even
                // when there is nothing to clear.
                MaxLigne = 1;
                NumeroTri = UserPreference.ListOrder;
                // An empty cart returns without asking. The finally block still turns the
                // indicator off.
                if (!((BindingContext as ListeAchatsViewModel).ShoppingCartList.Count >0))
                    return;

                    var answer = await DisplayAlert(AppResources.MessageBox_Cls_Titre,
           AppResources.MessageBox_Cls_Question, AppResources.MessageBox_Oui, AppResources.MessageBox_Non);
                if (answer)
                {
                    // The popup stays on screen while both the displayed list and the cart item
                    // collection are cleared, then it is removed.
                    await PopupNavigation.Instance.PushAsync(new Views.ListeSupp());
                    (BindingContext as ListeAchatsViewModel).ShoppingCartList.Clear();
                    (BindingContext as ListeAchatsViewModel).ShoppingCartItem.Clear();
                    await PopupNavigation.Instance.PopAsync();
                }

            }

            finally
            {
                (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning=false;
            }
        }


        #region
        /// <summary>
        /// This reads and writes the stored preference directly, so assignments persist.
        /// </summary>
        public int MaxLigne
        {
            get => UserPreference.ListNbreLignes;
            set => UserPreference.ListNbreLignes = value;
        }

        public int[] NumeroTri
        {
            set; get;
        }


        public int NumeroImg
        {
            get => UserPreference.ArrierePlan;
            set => UserPreference.ArrierePlan = value;
        }

        #endregion


        #region Gestion Historiques Listes Get

        

        protected override bool OnBackButtonPressed()
        {

            // The back navigation is started without waiting for it. Returning true cancels the
            // platform's default back handling, so leaving the page depends on the Shell ".."
            // route.
            Task.Run(async () =>
            {
                Threads_BackFolder();
            });

            return true;
        }

        private async void Threads_BackFolder()
        {
            await Shell.Current.GoToAsync("..", true);
        }

        private async void ListeAchatsListView_ItemSelected(object sender, SelectedItemChangedEventArgs lv)
        {


            // This loop runs at most once. Each break is an early exit, and the last break ends
            // the loop after the one navigation attempt.
            while (true)
            {

                if (lv == null)
                    break;

                if (lv.SelectedItem == null)
                    break;

                // The selected row is read as an object array whose second element is the cart
                // entry. If that element is not a ShoppingCart, the handler leaves without
                // navigating.
                var SelprodCart = ((object[])(lv.SelectedItem))[1] as ShoppingCart;
                if (SelprodCart == null)
                    break;
                try
                {
                    (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning = true;
                    // The page's current Width and Height go to the item sheet in the query
                    // string. In Xamarin.Forms both are -1 until the page has been laid out.
                    await Shell.Current.GoToAsync($"{nameof(FicheArticle)}?OpeningID={SelprodCart.ObjId}&OpenType={"Achat"}{"&"}wVar={Width}{"&"}hVar={Height}");


                }

                finally
                {
                    (BindingContext as ListeAchatsViewModel).isActivityIndicatorRunning = false;
                }

                break;
            }


            return;

        }


        ListeAchats shopList;


        public Item MyItem { get; set; }

        public ObservableCollection<Achat> Purchaseds { get; set; }
        public ObservableCollection<ShoppingCart> Companies
        {
            set;
            get;
        }
        /// <summary>
        /// Results is an alias for Companies and returns the same collection instance.
        /// </summary>
        public ObservableCollection<ShoppingCart> Results { get { return Companies; } }
        public ObservableCollection<ShoppingCart> ItemList
        {
            get;
            set;

        }

        private static string _reference = null;

        private static bool listRefresh = false;
        public static string Reference
        {
            get 
            {
                return _reference;

            }
            set 
            {
                _reference = value;
            }
        }

        /// <summary>
        /// The flag is static, so every instance of this page shares the value set through the
        /// "refresh" query parameter.
        /// </summary>
        public static bool refresh 
        { 
        get { return listRefresh; } 
            
        set { listRefresh = value; } 
        }

        private PageSort _pageSortType ;

        public PageSort pageSortType
        {
            get { return _pageSortType;}
            set { _pageSortType = value; }
        }

        private DatabaseContext _dbcontext;
        private DatabaseContext dbcontext
        { get 
            {
                // The database context is created on first access and reused afterwards. Assigning
                // null makes the next access create a new one.
                if (_dbcontext == null)
                    _dbcontext = new DatabaseContext(Helpers.Constants.DatabasePath,Constants.Flags);
                return _dbcontext; 

            }
            set
            {
                _dbcontext = value; 

            }
        }


        public SorteListList sortuserLists;


        #endregion
    }
}
