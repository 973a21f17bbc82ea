using MemoCourses.Helpers;
using MemoCourses.Menus.Panier_Achats;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SQLite.SQLite3;

namespace MemoCourses.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Panier_achatsPage : ContentPage
	{
		ArticleAvecUniteVente_GrpMarch_GrpMag oArtSelected = new Models.ArticleAvecUniteVente_GrpMarch_GrpMag();
		Panier_achatsViewModel viewModel;
		public Panier_achatsPage ()
		{
			InitializeComponent ();
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The binding context is read again each time the page appears. When it is not the
			// cart view model, nothing is initialised.
			viewModel = (BindingContext as MemoCourses.ViewModels.Panier_achatsViewModel);
			if (viewModel == null) { return; }
			viewModel.Init();
		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Same check as on appearing, so leaving the page is skipped when the context is not
			// the cart view model.
			viewModel = (BindingContext as MemoCourses.ViewModels.Panier_achatsViewModel);
			if (viewModel == null) { return; }
			viewModel.OnDisappearing();
		}
		//Panier Achats
		private void OnEditSwipeItem_Invoked(object sender, EventArgs e)
		{
			// The swipe item takes the row's item as its binding context from the cell, so this
			// cast expects a cart article.
			var swipeItem = (SwipeItem)sender;
			var foodItem = (ArticleAvecUniteVente_GrpMarch_GrpMag)swipeItem.BindingContext;
			EditArticlePanierAchats(foodItem);
		}
		private void OnDeleteSwipeItem_Invoked(object sender, EventArgs e)
		{
			var swipeItem = (SwipeItem)sender;

			var foodItem = (ArticleAvecUniteVente_GrpMarch_GrpMag)swipeItem.BindingContext;
			DeleteArticlePanierAchats(foodItem);
		}
		private void OnChangeSwipeItem_Invoked(object sender, EventArgs e)
		{
			var swipeItem = (SwipeItem)sender;
			var foodItem = (ArticleAvecUniteVente_GrpMarch_GrpMag)swipeItem.BindingContext;
			EditChangePanierAchats(foodItem);
		}
		private async void EditArticlePanierAchats(ArticleAvecUniteVente_GrpMarch_GrpMag oArtMag)
		{
			await Navigation.PushModalAsync(new Panier_achats_article_Edit(oArtMag), true);
		}
		private async void DeleteArticlePanierAchats(ArticleAvecUniteVente_GrpMarch_GrpMag oArtMag)
		{
			bool ChoixS = await DisplayAlert("Supprimer", "Voulez-vous supprimer cet article de votre panier ?", "Yes", "No");
			// The item is removed only after the user confirms. Answering No leaves the cart
			// unchanged.
			if (ChoixS == true)
			{
				await viewModel.Delete_Article_Panier_Achats(oArtMag);
			}

		}
		private async void EditChangePanierAchats(ArticleAvecUniteVente_GrpMarch_GrpMag oArtMag)
		{
			await Navigation.PushModalAsync(new Changement_article_Page(oArtMag), true);
		}

		private async void chkBoxPanierOut_CheckChanged(object sender, EventArgs e)
		{
			// The count is taken across the whole cart, not just the line that raised the event.
			int iChecked = viewModel.ListeArticlePanierAchats.Where(x => x.IsChk == true).Count();
			// Each change that leaves at least one line checked adds another button frame. It is
			// pinned near the top right: 0.99 and 0.04 are proportional positions, and -1 keeps
			// the control's own size.
			if (iChecked > 0 )
			{
				Panier_Achats_btn_affichage frame = new();
				Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(0.99, 0.04, -1, -1));
				Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(frame, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
				LayoutIcon.Children.Add(frame);
			}
			else
			{
				// Only the last child of the icon layout is removed, and only when no line is left
				// checked.
				if (LayoutIcon.Children.Count > 0)
				{
				LayoutIcon.Children.RemoveAt(LayoutIcon.Children.Count - 1);

					}

			}
		}
		private async void btnImgProduct_Clicked(object sender, EventArgs e)
		{
			if (((ImageButton)sender).StyleId == "btnImgProduct")
			{
				// The index below depends on the order of the Add calls on the row grid: the text
				// block goes in first, the total box second and the checkbox third. Reordering
				// those calls changes which control is read here.
				var StkArticle = ((Grid)((ImageButton)sender).Parent.Parent.Parent).Children.ToList();
				var NumericText = StkArticle[1] as Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox;
				// The quantity is taken from the control's current value rather than from the
				// bound item, then copied onto the details page's article once that page exists.
				oArtSelected.QteArt = float.Parse(NumericText.Value.ToString());
				ArticleAvecUniteVente_GrpMarch_GrpMag oArt = (ArticleAvecUniteVente_GrpMarch_GrpMag)((ImageButton)sender).BindingContext;
				Detail_Produit popPage = new(oArt); //Transmettre les particularités de l'article
				// The details page shares this page's view model, so anything it changes reaches
				// the same cart.
				popPage.BindingContext = this.BindingContext;
				popPage.oArticle.QteArt = oArtSelected.QteArt;
				await Navigation.PushModalAsync(popPage);
			}
		}

		//Modèle d'une ligne du panier d'achats
		private DataTemplate CreatePanierAchatsItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var swipeEdit = new SwipeItem
				{
					IconImageSource = "edit.png",
					BackgroundColor = Color.DarkSeaGreen
				};
				// The text comes from a translation binding, so it follows the app's language
				// instead of being fixed.
				swipeEdit.SetBinding(MenuItem.TextProperty, Translate("Panier_achatsPage_L02"));
				swipeEdit.Invoked += OnEditSwipeItem_Invoked;
				swipeEdit.SetBinding(MenuItem.CommandParameterProperty, ".");

				var swipeDelete = new SwipeItem
				{
					IconImageSource = "delete.png",
					BackgroundColor = Color.IndianRed
				};
				swipeDelete.SetBinding(MenuItem.TextProperty, Translate("Panier_achatsPage_L03"));
				swipeDelete.Invoked += OnDeleteSwipeItem_Invoked;
				swipeDelete.SetBinding(MenuItem.CommandParameterProperty, ".");

				var swipeChange = new SwipeItem
				{
					IconImageSource = "transfert.png",
					BackgroundColor = Color.Bisque
				};
				swipeChange.SetBinding(MenuItem.TextProperty, Translate("Panier_achatsPage_L04"));
				swipeChange.Invoked += OnChangeSwipeItem_Invoked;
				swipeChange.SetBinding(MenuItem.CommandParameterProperty, ".");

				var swipeView = new SwipeView
				{
					LeftItems = new SwipeItems { swipeEdit },
					RightItems = new SwipeItems { swipeDelete, swipeChange }
				};

				var grdArticle = new Grid();
				// The star widths 39:10:10 split the row into about 66%, 17% and 17% of its width.
				// For example, a 590-point row gives 390, 100 and 100.
				grdArticle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(39, GridUnitType.Star) });
				grdArticle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
				grdArticle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
				grdArticle.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

				var stkArticle = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness(3)
				};
				Grid.SetColumn(stkArticle, 0);

				var btnImgProduct = new ImageButton
				{
					StyleId = "btnImgProduct",
					Margin = new Thickness(10, 0, 0, 0),
					WidthRequest = 45,
					HeightRequest = 45,
					VerticalOptions = LayoutOptions.Start
				};
				// The converter is looked up in the page resources first, then in the application
				// resources.
				object imageConverter;
				if (!Resources.TryGetValue("ImageConverter", out imageConverter))
				{
					imageConverter = Application.Current.Resources["ImageConverter"];
				}
				btnImgProduct.SetBinding(ImageButton.SourceProperty, new Binding("ImageArt", converter: (IValueConverter)imageConverter));
				Grid.SetColumn(btnImgProduct, 0);
				btnImgProduct.Clicked += btnImgProduct_Clicked;
				stkArticle.Children.Add(btnImgProduct);

				var stkLibelle = new StackLayout { Orientation = StackOrientation.Vertical };

				var lblName = new Label
				{
					Margin = new Thickness(10, -4, 0, 0),
					TextColor = Color.Black,
					FontAttributes = FontAttributes.None,
					VerticalOptions = LayoutOptions.Start,
					MaxLines = 1,
					LineBreakMode = LineBreakMode.TailTruncation
				};
				lblName.SetBinding(Label.TextProperty, "Name");
				lblName.SetBinding(Label.FontSizeProperty, "NameFontSize");
				Grid.SetColumn(lblName, 0);
				stkLibelle.Children.Add(lblName);

				var grdDetail = new Grid { Margin = new Thickness(0, 0, 0, 0) };
				// 330:70 gives the detail text 82.5% of the width and leaves 17.5% free.
				grdDetail.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(330, GridUnitType.Star) });
				grdDetail.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
				grdDetail.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });

				var stkDetail = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Margin = new Thickness(0, -5, 0, 0)
				};
				Grid.SetColumn(stkDetail, 0);

				var lblQte = new Label
				{
					Margin = new Thickness(10, 0, 0, 0),
					MinimumWidthRequest = 30
				};
				lblQte.SetBinding(Label.TextProperty, "QteArt");
				stkDetail.Children.Add(lblQte);

				var lblUnite = new Label { MinimumWidthRequest = 80 };
				lblUnite.SetBinding(Label.TextProperty, "UniteMesure");
				stkDetail.Children.Add(lblUnite);

				var lblSeparator = new Label();
				lblSeparator.SetBinding(Label.TextProperty, "Separator");
				stkDetail.Children.Add(lblSeparator);

				var lblNote = new Label
				{
					LineBreakMode = LineBreakMode.TailTruncation,
					MaxLines = 1,
					MinimumWidthRequest = 160
				};
				lblNote.SetBinding(Label.TextProperty, "Note");
				stkDetail.Children.Add(lblNote);

				grdDetail.Children.Add(stkDetail);
				stkLibelle.Children.Add(grdDetail);
				stkArticle.Children.Add(stkLibelle);
				grdArticle.Children.Add(stkArticle);

				var totalart = new Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox { StyleId = "totalart" };
				totalart.SetBinding(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox.ValueProperty, "TotalArt");
				totalart.SetBinding(VisualElement.IsVisibleProperty, "TotalVisible");
				// The total is shown with two decimals in euros. For example, 3.5 is displayed as
				// "3.50 €". The box is read-only, so it only reflects TotalArt.
				totalart.SetValue(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox.MaximumNumberDecimalDigitsProperty, 2);
				totalart.SetValue(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox.FormatStringProperty, "0.00 €");
				totalart.MinimumWidthRequest = 80;
				totalart.Margin = new Thickness(0, 0, 0, 5);
				totalart.HorizontalOptions = LayoutOptions.End;
				totalart.VerticalOptions = LayoutOptions.End;
				totalart.SetValue(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox.IsReadOnlyProperty, true);
				totalart.SetValue(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, typeof(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox)));
				Grid.SetColumn(totalart, 1);
				grdArticle.Children.Add(totalart);

				var chkBoxPanierOut = new Plugin.InputKit.Shared.Controls.CheckBox { StyleId = "chkBoxPanierOut" };
				Grid.SetColumn(chkBoxPanierOut, 2);
				// Two-way binding writes the tick back to IsChk, which the check-change handler
				// then counts.
				chkBoxPanierOut.SetBinding(Plugin.InputKit.Shared.Controls.CheckBox.IsCheckedProperty, "IsChk", BindingMode.TwoWay);
				chkBoxPanierOut.Type = Plugin.InputKit.Shared.Controls.CheckBox.CheckType.Material;
				chkBoxPanierOut.SetBinding(Plugin.InputKit.Shared.Controls.CheckBox.ColorProperty, "ColorChkBox");
				// The checkbox is bound to the same item as its row.
				chkBoxPanierOut.SetBinding(BindableObject.BindingContextProperty, ".");
				chkBoxPanierOut.VerticalOptions = LayoutOptions.Center;
				chkBoxPanierOut.Margin = new Thickness(0, 0, 0, 0);
				chkBoxPanierOut.SetValue(Layout.PaddingProperty, new Thickness(25, 15, 10, 15));
				chkBoxPanierOut.CheckChanged += chkBoxPanierOut_CheckChanged;
				grdArticle.Children.Add(chkBoxPanierOut);

				swipeView.Content = grdArticle;
				return new ViewCell { View = swipeView };
			});
		}

		/// <summary>
		/// Resolves a translation key to a binding through the markup extension, without a XAML
		/// service provider.
		/// </summary>
		private static BindingBase Translate(string key)
		{
			return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
		}

	}
}
