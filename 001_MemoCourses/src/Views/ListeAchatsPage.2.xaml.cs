/*
 * Builds the shopping-list page's whole interface in code: toolbar icons and overflow menu
 * entries, a recycled list view, a row of green total labels, a warning image with two captions,
 * and a centred activity indicator. These all sit in one grid inside an AbsoluteLayout. Shared
 * helpers turn translation keys into bindings and apply common label styling. The total labels and
 * the warning parts start hidden and stay off screen until their IsVisible is set.
 */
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
     
    public partial class ListeAchatsPage : ContentPage, INotifyPropertyChanged
    {

        #region Mise en page

        /// <summary>
        /// Holds a reference to the page itself, assigned first in InitializeComponent.
        /// </summary>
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

        /// <summary>
        /// The grid has no rows or columns, so every child shares one cell and later additions draw
        /// on top: wallpaper at the back, indicator in front.
        /// </summary>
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
            ListeAchatsListView.ItemTemplate = new DataTemplate(CreateListeAchatsCell);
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

        /// <summary>
        /// Gives code the same translated binding the markup extension would give in XAML, passing
        /// no service provider.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static ToolbarItem CreateMenuItem(string textKey, EventHandler clicked)
        {
            // Secondary order places the item in the overflow menu instead of the icon bar.
            var item = new ToolbarItem { Order = ToolbarItemOrder.Secondary };
            item.SetBinding(MenuItem.TextProperty, Translate(textKey));
            item.Clicked += clicked;
            return item;
        }

        private static Label CreateTotalLabel(Thickness margin)
        {
            // Each total label is bottom-aligned, so left margins of 50, 120, 175 and so on set
            // them side by side in one row.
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
            // The caption text comes from the translation binding, not a literal.
            label.SetBinding(Label.TextProperty, Translate(textKey));
            return label;
        }

        #endregion
    }
}
