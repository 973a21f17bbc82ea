/*
 * Each time the page appears, it loads the single settings row, creates a default row if the table
 * is empty, and fills fields that are null in an existing row. It then applies the screen-lock and
 * sort settings, loads every cart row and every list, totals each list's "Out" and "In" rows, and
 * shows or hides the total labels. Lists without a shop image get a default image, and the
 * navigation bar, labels and App.colorChkBox are themed from imageName. The steps share page
 * fields (DB_ParametreList, parametres, DB_PanierList, DB_ListeAchatsList, the two totals) and
 * static App fields. majDB must run before anything reads imageName.
 */
using MemoCourses.Models;
using MemoCourses.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    public partial class ListeAchatsPage : ContentPage
    {
        /// <summary>
        /// Reloads the page's settings, list totals and colours from the database each time the
        /// page appears. The controls are built once, in the constructor.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Cleared on every appearance, before any database read.
            App.createdFromListeAchats = null;
            // The wallpaper control is held locally; later steps set its Source and visibility
            // through this reference.
            var image = wallpaperImage;
            try
            {
                DB_ParametreList = dbparametre.GetAllParametre();
            }
            catch
            {
                // A single retry after a four-second wait that does not block the UI thread. If the
                // second read also throws, the exception escapes this async void method and nothing
                // here catches it.
                await Task.Delay(4000);
                this.DB_ParametreList = this.dbparametre.GetAllParametre();
            }
            // When the table is empty this yields null; both branches below assign parametres
            // again before it is read.
            parametres = this.DB_ParametreList.FirstOrDefault();
            // An empty settings table means first use: a default row is built, saved and read
            // back.
            if (this.DB_ParametreList.Count() == 0)
            {
                Models.Parametre param = new Models.Parametre();
                param.AutoScreenLockEnabled = false;
                param.AutoScreenLockTxtColor = "Black";
                param.DarkModeEnabled = false;
                param.DarkModeTxtColor = "Gray";
                param.HelpScreensEnabled = true;
                param.HelpScreenTxtColor = "Black";
                param.NameTextSize = "18";
                param.TriAlpha = false;
                param.SortCat = "T";
                param.SortCatFav = "T";
                param.SortCatListFav = "T";
                param.PanierLocked = false;
                param.PanierLockedOn = false;
                param.Language = "";
                param.EmptyCartConfirm = false;
                param.StopModifAchats = false;
                param.StopModifAchatsOn = false;
                param.HideSwipeHelper = false;
                param.WallpaperName = "wallpapers.png";
                param.SaveTotalCart = true;
                param.ClearCart = false;
                // All three other sort fields default to "T"; this one defaults to "F".
                param.SortCatArt = "F";
                param.LogoIsVisible = true;
                param.SaveDB = false;
                await App.Database.SaveParametreAsync(param);
                // Reading the table back means DB_ParametreList[0], which later steps index
                // directly, holds the saved row and not just the local object.
                DB_ParametreList = dbparametre.GetAllParametre();
                parametres = this.DB_ParametreList[0];
            }
            else
            {
                parametres = this.DB_ParametreList[0];
                // CatFilter is only set when empty, so a filter chosen earlier survives later
                // appearances. It is set only in this branch, so it stays unset on the appearance
                // that creates the default row. Example: Language "IT" gives "Tutto"; "" or any
                // unlisted code gives "All".
                if (App.CatFilter == "")
                {
                    switch (parametres.Language)
                    {
                        case "FR":
                            {
                                App.CatFilter = "Tout";
                                break;
                            }
                        case "IT":
                            {
                                App.CatFilter = "Tutto";
                                break;
                            }
                        default:
                            {
                                App.CatFilter = "All";
                                break;
                            }
                    }
                }
                try
                {
                    //Preformatting d'une rangée "bidon" de la base lors des update de DB
                    bool modified = false;
                    // A row read from an older table can hold null in these columns. Each null
                    // gets the same value the default row uses, and the row is saved once at the
                    // end, only if something changed.
                    if (DB_ParametreList[0].NameTextSize == null)
                    {
                        DB_ParametreList[0].NameTextSize = "18";
                        modified = true;
                    }
                    if (DB_ParametreList[0].SortCat == null)
                    {
                        DB_ParametreList[0].SortCat = "T";
                        modified = true;
                    }
                    if (DB_ParametreList[0].SortCatFav == null)
                    {
                        DB_ParametreList[0].SortCatFav = "T";
                        modified = true;
                    }
                    if (DB_ParametreList[0].SortCatListFav == null)
                    {
                        DB_ParametreList[0].SortCatListFav = "T";
                        modified = true;
                    }
                    if (DB_ParametreList[0].Language == null)
                    {
                        DB_ParametreList[0].Language = "";
                        modified = true;
                    }
                    if (DB_ParametreList[0].WallpaperName == null)
                    {
                        DB_ParametreList[0].WallpaperName = "wallpapers.png";
                        modified = true;
                    }
                    if (modified)
                    {
                        await App.Database.SaveParametreAsync(DB_ParametreList[0]);
                    }
                }
                catch
                {
                    // Any exception in the patching above ends here; after the alert, execution
                    // goes on to majDB with the row as it stands.
                    await DisplayAlert("Attention", "Memo Courses va redémarrer pour prendre en compte les nouveaux paramètres", "OK");
                }
            }
            // Older databases get their missing columns here, once the settings row is known. majDB
            // also sets imageName from the saved wallpaper, which the page then shows; the colour
            // switches below read the same name.
            majDB();
            image.Source = imageName;
            // Read once here; it picks the list ordering near the end of the method.
            trialpha = DB_ParametreList[0].TriAlpha;
            // The flag is set both ways on every appearance, so switching the option off in
            // settings also releases the screen.
            if (parametres.AutoScreenLockEnabled)
            {
                DeviceDisplay.KeepScreenOn = true;
            }
            else
            {
                DeviceDisplay.KeepScreenOn = false;
            }

            //Display total
            ReadAllPanierList InitialPanierView = new ViewModels.ReadAllPanierList();
            // All cart rows are loaded once; the same list feeds the font-size patch and every
            // list's totals.
            DB_PanierList = InitialPanierView.GetAllPanier();
            if (DB_PanierList.Count() != 0)
            {
                foreach (var item in DB_PanierList)
                {
                    // A font size of 0 counts as unset. Each such row is set to 18 and saved on
                    // its own, so this costs one save per affected row.
                    if (item.NameFontSize == 0)
                    {
                        item.NameFontSize = 18;
                        await App.Database.SavePanierAsync(item);
                    }
                }
            }
            this.DB_ListeAchatsList = this.dblisteachats.GetAllListeAchats();
            // With zero or one list there is nothing to reorder, so the sort control is disabled.
            if (this.DB_ListeAchatsList.Count() < 2)
            {
                ListeAchatsSort.IsEnabled = false;
            }
            else
            {
                ListeAchatsSort.IsEnabled = true;
            }
            //-------------------------------------------------------------------------------------------------
            // Affichage ou non du bloc de Help / Tasks Screens
            if (parametres.HelpScreensEnabled)
            {
                if (this.DB_ListeAchatsList.Count() == 0)
                {
                    this.Advert.IsVisible = true;
                    this.AdvertText1.IsVisible = true;
                    this.AdvertText2.IsVisible = true;
                    // With hints on and no lists, the hint block replaces the wallpaper.
                    image.IsVisible = false;
                }
                else
                {
                    this.Advert.IsVisible = false;
                    this.AdvertText1.IsVisible = false;
                    this.AdvertText2.IsVisible = false;
                    image.IsVisible = true;
                }
            }
            else
            {
                this.Advert.IsVisible = false;
                this.AdvertText1.IsVisible = false;
                this.AdvertText2.IsVisible = false;
                image.IsVisible = true;
            }
            //-------------------------------------------------------------------------------------------------
            if (this.DB_ListeAchatsList.Count() == 0)
            {
                // With no lists, the empty collection is bound and the totals loop is skipped, so
                // the total fields are not reset on this path.
                this.ListeAchatsListView.ItemsSource = this.DB_ListeAchatsList;
            }
            else
            {

                // Both totals are page fields, so they are zeroed before summing, or values from
                // the previous appearance would be added again.
                total_Listes = 0;
                total_Paniers = 0;
                foreach (var item in DB_ListeAchatsList)
                {
                    item.TotalAchats = 0;
                    item.TotalPaniers = 0;

                    // Rows match a list by exact, case-sensitive NomListe equality. "Out" rows
                    // give QtyToBuy and TotalAchats; "In" rows give TotalPaniers. Example: Out
                    // rows 2 × 1.50 and 1 × 4.00 give QtyToBuy 2 and TotalAchats 7.00; one In row
                    // 3 × 2.00 gives TotalPaniers 6.00.
                    var query_Out = DB_PanierList.Where(x => x.NomListe == item.NomListe && x.InOut == "Out");
                    var query_In = DB_PanierList.Where(x => x.NomListe == item.NomListe && x.InOut == "In");
                    item.QtyToBuy = query_Out.Count();
                    // A list with no "Out" rows is greyed out; otherwise its text colour follows
                    // the wallpaper name set by majDB.
                    if (item.QtyToBuy == 0)
                    {
                        item.Textcolor = "LightGray";
                    }
                    else
                    {
                        // Names not listed, including the default "wallpapers.png", fall to the
                        // default case.
                        switch (imageName)
                        {
                            case "wallpapers_2.png":
                                {
                                    item.Textcolor = "#455F60"; //postIt_dark.png
                                    break;
                                }
                            case "wallpapers_3.png":
                                {
                                    item.Textcolor = "#00354C"; //postIt_blue.png
                                    break;
                                }
                            case "wallpapers_4.png":
                                {
                                    item.Textcolor = "#352801"; //postIt_orange.png
                                    break;
                                }
                            case "wallpapers_6.png":
                                {
                                    item.Textcolor = "#404040";
                                    break;
                                }
                            default:
                                {
                                    item.Textcolor = "DarkGreen";    //postIt_yellow.png
                                    break;
                                }
                        }
                    }
                    foreach (var on in query_Out)
                    {
                        item.TotalAchats = item.TotalAchats + (on.QteArt * on.Prix);
                    }
                    // The separator, total and currency labels of a list row show only when its
                    // "Out" total is non-zero.
                    if (item.TotalAchats == 0)
                    {
                        item.SeparateurV = false;
                        item.TotalLAV = false;
                        item.DeviseV = false;
                    }
                    else
                    {
                        item.SeparateurV = true;
                        item.TotalLAV = true;
                        item.DeviseV = true;
                    }
                    // The grand totals sum the per-list totals, so "Out" rows whose NomListe
                    // matches no list are not counted.
                    total_Listes = total_Listes + item.TotalAchats;
                    foreach (var on in query_In)
                    {
                        item.TotalPaniers = item.TotalPaniers + (on.QteArt * on.Prix);
                    }
                    total_Paniers = total_Paniers + item.TotalPaniers;

                };
            }
            // The "N" format uses the current culture with two decimals and group separators, e.g.
            // 1234.5 becomes "1,234.50" under en-US.
            totalListes.Text = $"{total_Listes:N}";
            // The heading hides only when both grand totals are zero; each total's own labels hide
            // separately below.
            if (total_Listes == 0 && total_Paniers == 0)
            {
                titretotaltxt.IsVisible = false;
            }
            else
            {
                titretotaltxt.IsVisible = true;
            }
            if (total_Listes == 0)
            {
                totaltxt.IsVisible = false;
                totalListes.IsVisible = false;
                devisetxt.IsVisible = false;
            }
            else
            {
                totaltxt.IsVisible = true;
                totalListes.IsVisible = true;
                devisetxt.IsVisible = true;
            }

            // Shown with the same format and visibility rule as the list total above.
            totalPaniers.Text = $"{total_Paniers:N}";
            if (total_Paniers == 0)
            {
                totalPanierstxt.IsVisible = false;
                totalPaniers.IsVisible = false;
                devisepaniertxt.IsVisible = false;
            }
            else
            {
                totalPanierstxt.IsVisible = true;
                totalPaniers.IsVisible = true;
                devisepaniertxt.IsVisible = true;
            }
            //---------------------------------
            foreach (var item in DB_ListeAchatsList)
            {
                // A list with no image gets the appareil_photo.png embedded resource as bytes and
                // is saved at once, so the next appearance skips it.
                if (item.ImageShop == null)
                {
                    byte[] imagesource = ImageDataFromResource("MemoCourses.Assets.Images.appareil_photo.png");
                    item.ImageShop = imagesource;
                    await App.Database.SaveListeAchatsAsync(item);
                }
            };
            // OrderBy is deferred, so the ListView enumerates the sorted sequence when it binds.
            // The name sort uses the default string comparer; otherwise the stored OrdreListe
            // value decides the order.
            if (trialpha)
            {
                ListeAchatsListView.ItemsSource = DB_ListeAchatsList.OrderBy(i => i.NomListe);
            }
            else
            {
                ListeAchatsListView.ItemsSource = DB_ListeAchatsList.OrderBy(i => i.OrdreListe);
            }
            // parametres and DB_ParametreList[0] are the same object, since both branches above
            // assign one from the other, so saving the list element saves the PanierLockedOn
            // change.
            if (parametres.PanierLocked == true)
            {
                parametres.PanierLockedOn = false;
                await App.Database.SaveParametreAsync(DB_ParametreList[0]);
            }
            // The theming runs only when the page's direct parent is a NavigationPage; otherwise
            // the bar, the Advert image, the total label colours and App.colorChkBox all keep
            // their current values.
            var page = this.Parent as NavigationPage;
            if (page != null)
            {
                // Same wallpaper names as the text-colour switch above. The default case uses the
                // same values as "wallpapers_2.png", so an unknown name gets that theme.
                switch (imageName)
                {
                    case "wallpapers_2.png":
                        {
                            page.BarBackgroundColor = Color.FromHex("#455F60");     // postIt_dark.png
                            page.BarTextColor = System.Drawing.Color.White;
                            Advert.Source = "Avertissement_5.png";
                            titretotaltxt.TextColor = Color.FromHex("#455F60");
                            totaltxt.TextColor = Color.FromHex("#455F60");
                            totalListes.TextColor = Color.FromHex("#455F60");
                            devisetxt.TextColor = Color.FromHex("#455F60");
                            totalPanierstxt.TextColor = Color.FromHex("#455F60");
                            totalPaniers.TextColor = Color.FromHex("#455F60");
                            devisepaniertxt.TextColor = Color.FromHex("#455F60");
                            // The static App.colorChkBox holds the colour after this page is gone;
                            // each case stores the same value it gives the labels.
                            App.colorChkBox = "#455F60";
                            break;
                        }
                    case "wallpapers_3.png":
                        {
                            // This bar colour differs from the list text colour this wallpaper
                            // name gets in the totals loop.
                            page.BarBackgroundColor = Color.FromHex("#09506B");    //postIt_blue.png
                            page.BarTextColor = System.Drawing.Color.White;
                            Advert.Source = "Avertissement_5BL.png";
                            titretotaltxt.TextColor = Color.FromHex("#09506B");
                            totaltxt.TextColor = Color.FromHex("#09506B");
                            totalListes.TextColor = Color.FromHex("#09506B");
                            devisetxt.TextColor = Color.FromHex("#09506B");
                            totalPanierstxt.TextColor = Color.FromHex("#09506B");
                            totalPaniers.TextColor = Color.FromHex("#09506B");
                            devisepaniertxt.TextColor = Color.FromHex("#09506B");
                            App.colorChkBox = "#09506B";
                            break;
                        }
                    case "wallpapers_4.png":
                        {
                            // This bar colour also differs from the list text colour set for this
                            // name in the totals loop.
                            page.BarBackgroundColor = Color.FromHex("#725702");   //postIt_orange.png
                            page.BarTextColor = System.Drawing.Color.White;
                            Advert.Source = "Avertissement_5BR.png";
                            titretotaltxt.TextColor = Color.FromHex("#725702");
                            totaltxt.TextColor = Color.FromHex("#725702");
                            totalListes.TextColor = Color.FromHex("#725702");
                            devisetxt.TextColor = Color.FromHex("#725702");
                            totalPanierstxt.TextColor = Color.FromHex("#725702");
                            totalPaniers.TextColor = Color.FromHex("#725702");
                            devisepaniertxt.TextColor = Color.FromHex("#725702");
                            App.colorChkBox = "#725702";
                            break;
                        }
                    case "wallpapers_6.png":
                        {
                            // The bar and labels use "#424242", while list text under the same
                            // name is "#404040".
                            page.BarBackgroundColor = Color.FromHex("#424242");
                            page.BarTextColor = System.Drawing.Color.White;
                            Advert.Source = "Avertissement_5GR.png";
                            titretotaltxt.TextColor = Color.FromHex("#424242");
                            totaltxt.TextColor = Color.FromHex("#424242");
                            totalListes.TextColor = Color.FromHex("#424242");
                            devisetxt.TextColor = Color.FromHex("#424242");
                            totalPanierstxt.TextColor = Color.FromHex("#424242");
                            totalPaniers.TextColor = Color.FromHex("#424242");
                            devisepaniertxt.TextColor = Color.FromHex("#424242");
                            App.colorChkBox = "#424242";
                            break;
                        }

                    default:
                        {
                            // The default case also covers the "wallpapers.png" name used by the
                            // default settings row.
                            page.BarBackgroundColor = Color.FromHex("#455F60");   //postIt_yellow
                            page.BarTextColor = System.Drawing.Color.White;
                            Advert.Source = "Avertissement_5.png";
                            titretotaltxt.TextColor = Color.FromHex("#455F60");
                            totaltxt.TextColor = Color.FromHex("#455F60");
                            totalListes.TextColor = Color.FromHex("#455F60");
                            devisetxt.TextColor = Color.FromHex("#455F60");
                            totalPanierstxt.TextColor = Color.FromHex("#455F60");
                            totalPaniers.TextColor = Color.FromHex("#455F60");
                            devisepaniertxt.TextColor = Color.FromHex("#455F60");
                            App.colorChkBox = "#455F60";
                            break;
                        }
                }
            }
        }
    }
}
