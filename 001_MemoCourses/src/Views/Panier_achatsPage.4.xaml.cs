/*
 * Builds the shopping-cart page's whole visual tree in code: toolbar actions, a grouped list of
 * purchases, warning overlays, a floating add button, a purchase total, and lock and help layers.
 * InitializeComponent creates each control through small static factories, wires click handlers
 * defined elsewhere in the partial class, and keeps the controls in fields so other code can show,
 * hide or fill them. Most of these controls start hidden. All layers share one Grid cell, so later
 * children draw over earlier ones, and that grid sits inside an AbsoluteLayout root.
 */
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
    public partial class Panier_achatsPage : ContentPage
    {
        #region MiseEnPage

        /// <summary>
        /// Assigned in InitializeComponent so other members of the partial class can toggle their
        /// visibility or set their text.
        /// </summary>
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
        /// The list's 60-unit bottom margin and its footer of three blank labels let the last rows
        /// scroll clear of the floating buttons and total. The overlay grid is added to mainGrid
        /// last, so when shown it covers the list and the buttons.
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
                GroupHeaderTemplate = CreateGroupHeaderTemplate(),
                ItemTemplate = CreatePanierAchatsItemTemplate(),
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
        /// Secondary order puts the item in the overflow menu rather than as an icon; its text
        /// comes from a binding on the translation key.
        /// </summary>
        private static ToolbarItem CreateMenuItem(string key, EventHandler clicked)
        {
            var item = new ToolbarItem { Order = ToolbarItemOrder.Secondary };
            item.SetBinding(MenuItem.TextProperty, Translate(key));
            item.Clicked += clicked;
            return item;
        }

        /// <summary>
        /// Images start hidden and use Aspect.Fill, so when shown they stretch over the whole cell
        /// whatever their ratio.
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

        /// <summary>
        /// Callers pass margins of -30 and +30 to set the two lines of a centred pair apart
        /// vertically.
        /// </summary>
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
        /// The left margin sets where each label starts along the bottom: 75 for the caption, 145
        /// for the amount and 210 for the currency sign.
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
        /// The right margin of 110 and bottom margin of 55 place both lock buttons at the same
        /// spot, left of the add button.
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

        /// <summary>
        /// Sets proportional position (1, 1) with automatic size, which anchors the view to the
        /// bottom-right corner.
        /// </summary>
        private static void SetBottomRightPosition(View view)
        {
            AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(view, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
        }

        #endregion
    }
}
