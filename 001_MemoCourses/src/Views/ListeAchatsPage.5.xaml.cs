/*
 * Code-behind for a shopping-lists page: the constructor loads the XAML layout, and
 * CreateListeAchatsCell builds one list row in code as a ViewCell with six context-menu actions, a
 * shop image button, and name, quantity and total labels. Every visual in the row is bound by
 * property name to the row's item, so the cell itself holds no list data. Styles and the image
 * converter come from FindResource, which checks the page's resources before the application's.
 */
using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.Services;
using MemoCourses.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListeAchatsPage : ContentPage
    {
        public ListeAchatsPage()
        {
            // Must run first so the XAML-declared elements and page resources exist before
            // FindResource or any built cell reads them.
            InitializeComponent();
        }

        /// <summary>
        /// Each call creates a fresh cell with its own menu items and handlers; its BindingContext
        /// should be a list item exposing NomListe, QtyToBuy, TotalAchats, ImageShop, LogoColWidth,
        /// Textcolor and the visibility flags, since bindings to missing properties simply show
        /// nothing.
        /// </summary>
        private ViewCell CreateListeAchatsCell()
        {
            var cell = new ViewCell();

            // Menu texts are bound through Translate rather than assigned once, so each item
            // follows the binding it returns; the order of the Add calls fixes the order of the
            // six actions in the context menu.
            var menuItemModif = new MenuItem { StyleId = "menuItemModif" };
            menuItemModif.SetBinding(MenuItem.TextProperty, Translate("Modifier"));
            menuItemModif.Clicked += menuItemModif_Clicked;
            cell.ContextActions.Add(menuItemModif);

            var menuItemDelete = new MenuItem { StyleId = "menuItemDelete" };
            menuItemDelete.SetBinding(MenuItem.TextProperty, Translate("Supprimer"));
            menuItemDelete.Clicked += menuItemDelete_Clicked;
            cell.ContextActions.Add(menuItemDelete);

            var menuItemChoixCat = new MenuItem { StyleId = "menuItemChoixCat" };
            menuItemChoixCat.SetBinding(MenuItem.TextProperty, Translate("ListeAchatsPage_Menu3"));
            menuItemChoixCat.Clicked += menuItemChoixCat_Clicked;
            cell.ContextActions.Add(menuItemChoixCat);

            var menuItemTriCat = new MenuItem { StyleId = "menuItemTriCat" };
            menuItemTriCat.SetBinding(MenuItem.TextProperty, Translate("ListeAchatsPage_Menu4"));
            menuItemTriCat.Clicked += menuItemTriCat_Clicked;
            cell.ContextActions.Add(menuItemTriCat);

            var menuItemFavoris = new MenuItem { StyleId = "menuItemFavoris" };
            menuItemFavoris.SetBinding(MenuItem.TextProperty, Translate("ListeAchatsPage_Menu5"));
            menuItemFavoris.Clicked += menuItemFavoris_Clicked;
            cell.ContextActions.Add(menuItemFavoris);

            var menuItemCopyList = new MenuItem { StyleId = "menuItemCopyList" };
            menuItemCopyList.SetBinding(MenuItem.TextProperty, Translate("ListeAchatsPage_Menu6"));
            menuItemCopyList.Clicked += menuItemCopyList_Clicked;
            cell.ContextActions.Add(menuItemCopyList);

            // If SelectedFrameStyle is not found, FindResource returns null and the cast yields a
            // null Style, so the frame keeps only the values set here.
            var outerFrame = new Frame
            {
                BorderColor = Color.FromHex("#455F60"),
                Margin = new Thickness(5, 5, 5, 5),
                CornerRadius = 10f,
                Padding = new Thickness(0),
                BackgroundColor = Color.WhiteSmoke,
                Opacity = 100d,
                Style = (Style)FindResource("SelectedFrameStyle")
            };

            var outerStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10)
            };

            // Two columns: the first takes its width from the item's LogoColWidth, and the second
            // fills the remaining space as 20 star units; the single row is fixed at 50 units,
            // matching the 50 by 50 image button.
            var grid = new Grid();
            var logoColumn = new ColumnDefinition();
            logoColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("LogoColWidth"));
            grid.ColumnDefinitions.Add(logoColumn);
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            var shopFrame = new Frame
            {
                BorderColor = Color.Gray,
                CornerRadius = 10f,
                Padding = new Thickness(2),
                HasShadow = true
            };

            var btnImgShop = new ImageButton
            {
                StyleId = "btnImgShop",
                WidthRequest = 50d,
                HeightRequest = 50d,
                BackgroundColor = Color.Transparent
            };
            // ImageShop passes through ImageConverterList before it becomes the image source; if
            // that resource is missing, the converter is null and the raw value is used.
            btnImgShop.SetBinding(ImageButton.SourceProperty,
                new Binding("ImageShop", converter: (IValueConverter)FindResource("ImageConverterList")));
            Grid.SetColumn(btnImgShop, 0);
            // Binding to "." explicitly sets the button's context to the same item the cell is
            // bound to, so the clicked button carries the row's item.
            btnImgShop.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
            btnImgShop.Clicked += btnImgShop_Clicked;
            shopFrame.Content = btnImgShop;
            grid.Children.Add(shopFrame);

            var infoStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(5)
            };
            Grid.SetColumn(infoStack, 1);

            // The negative top margin of -8 pulls the name up toward the top of the 50-unit row.
            var nomLabel = new Label
            {
                Margin = new Thickness(15, -8, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.None
            };
            nomLabel.SetBinding(Label.TextProperty, new Binding("NomListe"));
            infoStack.Children.Add(nomLabel);

            // Computed once and shared by all five detail labels so they match in size.
            double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            // The labels flow left to right on one line; with QtyToBuy 3, TotalAchats 12.5 and
            // every flag true, the row reads 3, the translated text, " - ", "12.50" and " €".
            var detailStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };

            var qtyLabel = new Label
            {
                Margin = new Thickness(15, 0, 0, 0),
                FontSize = smallSize
            };
            qtyLabel.SetBinding(Label.TextProperty, new Binding("QtyToBuy"));
            qtyLabel.SetBinding(Label.TextColorProperty, new Binding("Textcolor"));
            detailStack.Children.Add(qtyLabel);

            var articlesLabel = new Label { FontSize = smallSize };
            articlesLabel.SetBinding(Label.TextProperty, Translate("ListeAchatsPage_L01"));
            articlesLabel.SetBinding(Label.TextColorProperty, new Binding("Textcolor"));
            detailStack.Children.Add(articlesLabel);

            var separateurLabel = new Label { Text = " - ", FontSize = smallSize };
            separateurLabel.SetBinding(Label.TextColorProperty, new Binding("Textcolor"));
            // The separator, total and currency each have their own visibility flag, so an item
            // can hide the price part and keep only the count.
            separateurLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SeparateurV"));
            detailStack.Children.Add(separateurLabel);

            var totalLabel = new Label { FontSize = smallSize };
            totalLabel.SetBinding(Label.TextProperty, new Binding("TotalAchats", stringFormat: "{0:F2}"));
            totalLabel.SetBinding(Label.TextColorProperty, new Binding("Textcolor"));
            totalLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TotalLAV"));
            detailStack.Children.Add(totalLabel);

            var deviseLabel = new Label { Text = " €", FontSize = smallSize };
            deviseLabel.SetBinding(Label.TextColorProperty, new Binding("Textcolor"));
            deviseLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DeviseV"));
            detailStack.Children.Add(deviseLabel);

            infoStack.Children.Add(detailStack);
            grid.Children.Add(infoStack);
            outerStack.Children.Add(grid);
            outerFrame.Content = outerStack;
            cell.View = outerFrame;
            return cell;
        }

        /// <summary>
        /// Page resources win over application resources for the same key; null is returned when
        /// neither holds the key, and a cast of that null result by a caller gives null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
