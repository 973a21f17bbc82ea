/*
 * Handles a tick on a basket item's checkbox. It marks the matching basket record as "In" with the
 * tick state and colour, and saves it. It then gives the matching article record the opposite tick
 * and quantity state, saves that too, and removes the item from Achats. Last, it recomputes the
 * total of the current list's remaining "Out" records, sets the total labels and the full-cart
 * help from it, and builds the grouped list's header cells.
 */
using MemoCourses.Helpers;
using MemoCourses.Models;
using Plugin.InputKit.Shared.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;


namespace MemoCourses.Views
{
    public partial class Panier_achatsPage : ContentPage
    {
        /// <summary>
        /// Reloads every basket row from dbpanier first, so the lookup and the total below work on
        /// fresh rows instead of an older DB_PanierList.
        /// </summary>
        async void CheckBoxPanier_Checked(object sender, EventArgs e)
        {
            
            var checkbox = (Plugin.InputKit.Shared.Controls.CheckBox)sender;
            checkbox.Color = Color.FromHex(App.colorChkBox);
            DB_PanierList = dbpanier.GetAllPanier();
            // Return if item is not bound to this specific CheckBox
            var achat = checkbox.BindingContext as Achat;
            if (achat == null)
                return;

            // The match needs both Name and NomListe; if several rows match, the first one is
            // used.
            var achatpanier = DB_PanierList.Where(x => x.Name == achat.Name & x.NomListe == achat.NomListe).FirstOrDefault();
            if (achatpanier != null)
            { achatpanier.InOut = "In";
              if (achat.IsChk)
                achatpanier.IsChk = true;
              else
                achatpanier.IsChk = false;
                achatpanier.ColorChkBox = App.colorChkBox;
            }
            await App.Database.SavePanierAsync(achatpanier);

            // The article record takes the opposite state: an item ticked in the basket is
            // unticked here, with quantity 0 and hidden, while an unticked one gets back
            // achat.QteArt and a visible quantity.
            var artpanier = DB_ArtPanierList.Where(x => x.Name == achat.Name & x.NomListe == achat.NomListe).FirstOrDefault();
            if (artpanier != null)
            {
                if (achat.IsChk)
                { artpanier.IsChk = false;
                  artpanier.QteArt = 0;
                  artpanier.QteVisible = false;
                }
                else
                { artpanier.IsChk = true;
                  artpanier.QteArt = achat.QteArt;
                  artpanier.QteVisible = true;
                }
            }
            await App.Database.SaveArtPanierAsync(artpanier);

            // Removing the item and reassigning ItemsSource makes the grouped list show the
            // change.
            Achats.Remove(achat);
            PanierListView.ItemsSource = GroupedAchats;
            // The total covers only the current list's rows still "Out"; the row set to "In" above
            // comes from this same list, so it drops out. Example: rows 2×1.5 and 1×3 give 6,
            // shown with two decimals by "N".
            var panierlist = DB_PanierList.Where(x => x.NomListe == App.currentListeAchat & x.InOut == "Out");
            if (panierlist.Any())
            {
                total_Achats = 0; 
                foreach (var art in panierlist)
                {
                    total_Achats = total_Achats + (art.QteArt * art.Prix);
                }
                // A zero total hides the labels, the same as having no rows left.
                if (total_Achats == 0)
                { totaltxt.IsVisible = false;
                  totalAchats.IsVisible = false;
                  devisetxt.IsVisible = false;
                }
                else
                {
                    totalAchats.Text = String.Format("{0:N}", total_Achats);
                    totaltxt.IsVisible = true;
                    totalAchats.IsVisible = true;
                    devisetxt.IsVisible = true;
                }
            }
            else
            {
                totaltxt.IsVisible = false;
                totalAchats.IsVisible = false;
                devisetxt.IsVisible = false;
            }

            var panierListeEmpty = (from x in DB_PanierList where x.NomListe == App.currentListeAchat & x.InOut == "Out" select x).ToList();
            // The full-cart help shows only when help screens are on and no "Out" row remains; the
            // early return keeps it hidden otherwise.
            if (parametres.HelpScreensEnabled)
            {
                if (!(panierListeEmpty.Count == 0))
                {
                    ImgCartFull.IsVisible = false;
                    AdvertCartFull.IsVisible = false;
                    return;
                }
                ImgCartFull.IsVisible = true;
                AdvertCartFull.IsVisible = true;
            }
            
        }

        DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Margin = new Thickness(0, 6, 0, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HeightRequest = 30,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Each header shows its group's Key.
                headerLabel.SetBinding(Label.TextProperty, "Key");

                var headerLayout = new StackLayout { BackgroundColor = Color.LightGray };
                headerLayout.Children.Add(headerLabel);

                return new ViewCell { View = headerLayout };
            });
        }
    }
}
