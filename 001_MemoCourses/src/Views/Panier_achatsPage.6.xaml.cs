/*
 * Builds, in code, the row template for the shopping basket list on this partial page. Each row is
 * a swipe view around a three-column grid holding the product image, name and detail labels, a
 * read-only total and a check box. Bindings resolve against each item's properties such as
 * ImageArt, Name, QteArt, TotalArt and IsChk. All three swipe items pass the row's item as their
 * command parameter, so the edit, delete and transfer handlers elsewhere in the class receive the
 * row's data. Translate turns a resource key into a binding for the swipe labels.
 */
using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
	public partial class Panier_achatsPage : ContentPage
	{
		//Modèle d'une ligne du panier d'achats
		private DataTemplate CreatePanierAchatsItemTemplate()
		{
			// The factory runs once for each row the list creates, so every row gets its own
			// controls and its own subscriptions to the page's instance handlers.
			return new DataTemplate(() =>
			{
				var swipeEdit = new SwipeItem
				{
					IconImageSource = "edit.png",
					BackgroundColor = Color.DarkSeaGreen
				};
				// The label is bound through the translation extension rather than set as a fixed
				// string, keyed by L02; delete and transfer use L03 and L04.
				swipeEdit.SetBinding(MenuItem.TextProperty, Translate("Panier_achatsPage_L02"));
				swipeEdit.Invoked += OnEditSwipeItem_Invoked;
				// Path "." binds the whole row item as the parameter, which is how the Invoked
				// handler can tell which item was swiped.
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

				// Edit is revealed by swiping from the left side; delete and transfer share the
				// right side, in that order.
				var swipeView = new SwipeView
				{
					LeftItems = new SwipeItems { swipeEdit },
					RightItems = new SwipeItems { swipeDelete, swipeChange }
				};

				var grdArticle = new Grid();
				// Star widths 39:10:10 split the row by ratio, about 66%, 17% and 17% (39/59 and
				// 10/59), with a fixed row height of 60.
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
				object imageConverter;
				// The converter is looked up in the page's own resources first, falling back to
				// the application-wide dictionary.
				if (!Resources.TryGetValue("ImageConverter", out imageConverter))
				{
					imageConverter = Application.Current.Resources["ImageConverter"];
				}
				// The cast needs the resource to implement IValueConverter, otherwise it throws
				// InvalidCastException when the row is built.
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
				// Star widths 330:70 give the first column about 82.5% of the detail grid; only
				// that first column receives a child.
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

				// The total is display-only: read-only, two decimals, formatted "0.00 €", so a
				// TotalArt of 3.5 shows as "3.50 €". Its visibility follows TotalVisible.
				var totalart = new Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox { StyleId = "totalart" };
				totalart.SetBinding(Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox.ValueProperty, "TotalArt");
				totalart.SetBinding(VisualElement.IsVisibleProperty, "TotalVisible");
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
				// TwoWay makes a tap write the new state back into the item's IsChk, not just
				// display it.
				chkBoxPanierOut.SetBinding(Plugin.InputKit.Shared.Controls.CheckBox.IsCheckedProperty, "IsChk", BindingMode.TwoWay);
				chkBoxPanierOut.Type = Plugin.InputKit.Shared.Controls.CheckBox.CheckType.Material;
				chkBoxPanierOut.SetBinding(Plugin.InputKit.Shared.Controls.CheckBox.ColorProperty, "ColorChkBox");
				// The check box's context is bound explicitly to the row item, so the item can be
				// reached from the sender in CheckBoxPanier_Checked.
				chkBoxPanierOut.SetBinding(BindableObject.BindingContextProperty, ".");
				chkBoxPanierOut.VerticalOptions = LayoutOptions.Center;
				chkBoxPanierOut.Margin = new Thickness(0, 0, 0, 0);
				chkBoxPanierOut.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(25, 15, 10, 15));
				chkBoxPanierOut.CheckChanged += CheckBoxPanier_Checked;
				grdArticle.Children.Add(chkBoxPanierOut);

				swipeView.Content = grdArticle;
				return new ViewCell { View = swipeView };
			});
		}

		/// <summary>
		/// Runs the markup extension directly, as XAML would, passing no service provider, and
		/// returns the binding it produces so SetBinding can use it on swipe item text.
		/// </summary>
		private static BindingBase Translate(string key)
		{
			return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
		}

	}
}
