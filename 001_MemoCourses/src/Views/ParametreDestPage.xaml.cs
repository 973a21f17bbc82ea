/*
 * Settings page that loads the stored Parametre row, shows it through switches, text-size radio
 * buttons and a language picker, and saves each change through App.Database. OnAppearing reloads
 * the Parametre, Panier and ListeAchats lists from their read helpers. It binds the Parametre list
 * to several list views, so each switch handler gets its row from the switch's BindingContext. The
 * field parametres holds the first row and is what the radio handlers save. Text-size changes are
 * also written to every loaded Panier, and the logo switch rewrites LogoColWidth on every loaded
 * ListeAchats.
 */
using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.Resx;
using MemoCourses.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParametreDestPage : ContentPage
    {
        private ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        ReadAllParametreList dbparametre = new ReadAllParametreList();
        /// <summary>
        /// Starts as a fresh Parametre so the reads in OnAppearing and the radio handlers have an
        /// object even when the table is empty; it is replaced by the first stored row when one
        /// exists.
        /// </summary>
        private Models.Parametre parametres = new Models.Parametre();
        /// <summary>
        /// Snapshot taken in OnAppearing; the text-size handlers resize only the Panier rows loaded
        /// at that moment.
        /// </summary>
        private ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();
        ReadAllPanierList dbpanier = new ReadAllPanierList();
        /// <summary>
        /// Snapshot taken in OnAppearing and walked by the logo switch handler.
        /// </summary>
        private ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();

        public ParametreDestPage()
        {
            InitializeComponent();

            // The case labels match only the bare culture names, so "fr-FR" or "en-US" fall to the
            // default index 0. Each index follows the order of the Languages list the picker is
            // bound to: English 0, Italiano 1, French 2.
            switch (System.Threading.Thread.CurrentThread.CurrentUICulture.Name)
            {
                case "en":
                    picker.SelectedIndex = 0;
                    break;
                case "it":
                    picker.SelectedIndex = 1;
                    break;
                case "fr":
                    picker.SelectedIndex = 2;
                    break;
                default:
                    picker.SelectedIndex = 0;
                    break;
            }
            // The language picker and save button bind to this view model, which is created after
            // the initial SelectedIndex has been chosen.
            this.BindingContext = new ChangeLanguageViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
            // App.Languagechanged is set outside this page; each time the page appears, the save
            // button is enabled only while it is true.
            if (!App.Languagechanged)
            {
                btnSaveLanguage.IsEnabled = false;
            }
            else { btnSaveLanguage.IsEnabled = true; };
            DB_ParametreList = dbparametre.GetAllParametre();

            // With an empty table, parametres keeps its default values and the language switch
            // below falls to its default label.
            if (DB_ParametreList.Count() != 0)
            {
                parametres = DB_ParametreList[0];
            }

                // The filter words are reset on each appearance from the stored code, e.g. "IT"
                // sets both App.CatFilter and App.FavFilter to "Tutto"; any other value, including
                // null, gives "All".
                switch (parametres.Language)
                {
                    case "FR":
                        App.CatFilter = "Tout";
                        App.FavFilter = "Tout";
                        break;

                    case "IT":
                        App.CatFilter = "Tutto";
                        App.FavFilter = "Tutto";
                        break;

                    default:
                    case "EN":
                        App.CatFilter = "All";
                        App.FavFilter = "All";
                        break;
                }

            DB_PanierList = dbpanier.GetAllPanier();
            // The list is read again after the filters are reset. This new collection is what
            // every view binds to, and parametres is re-pointed below to its first element, so the
            // radio handlers and the first bound switch row share one object.
            DB_ParametreList = dbparametre.GetAllParametre();
            ParametreListView.ItemsSource = DB_ParametreList;
            ScreenLockListView.ItemsSource = DB_ParametreList;
            PanierLockListView.ItemsSource = DB_ParametreList;
            PanierEmptyConfirm.ItemsSource = DB_ParametreList;
            SwipeSwitch.ItemsSource = DB_ParametreList;
            LogoOnOff.ItemsSource = DB_ParametreList;
            if (DB_ParametreList.Count() != 0)
            {
                parametres = DB_ParametreList[0];
            }

            // "20", "18", "16" and "14" check SuperGreat, Great, Medium and Small; any other
            // non-null value, e.g. "15", leaves the buttons unchanged, and exceptions are
            // swallowed.
            try
            {
                if (parametres.NameTextSize == "20")
                {
                    rbtnSuperGreat.IsChecked = true;
                }
                else if (parametres.NameTextSize == "18")
                {
                    rbtnGreat.IsChecked = true;
                }
                else if (parametres.NameTextSize == "16")
                {
                    rbtnMedium.IsChecked = true;
                }
                else if (parametres.NameTextSize == "14")
                {
                    rbtnSmall.IsChecked = true;
                }
                else if (parametres.NameTextSize == null)
                {
                    // Null is treated as "18" in memory only; nothing is saved here unless
                    // checking the button raises rbtnGreat_StateChanged, which then stores it.
                    parametres.NameTextSize = "18";
                    rbtnGreat.IsChecked = true;
                }

            }
            catch { };
        }

        async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // Reads the flag from the row bound to the toggled switch, so that row must already
            // carry the new state when Toggled fires; on gives Black help text, off gives Gray,
            // then the row is saved.
            Models.Parametre parametre = (sender as Switch).BindingContext as Models.Parametre;
            if (parametre.HelpScreensEnabled == true)
            {
                parametre.HelpScreenTxtColor = "Black";
                parametre.HelpScreensEnabled = true;
            }
            else
            {
                parametre.HelpScreenTxtColor = "Gray";
                parametre.HelpScreensEnabled = false;
            }
            await App.Database.SaveParametreAsync(parametre);


        }

        async void SwitchScreenLock_Toggled(object sender, ToggledEventArgs e)
        {
            // KeepScreenOn follows the flag: true stops the display from sleeping while the app is
            // shown, false hands control back to the system timeout.
            Models.Parametre parametre = (sender as Switch).BindingContext as Models.Parametre;
            if (parametre.AutoScreenLockEnabled == true)
            {
                parametres.AutoScreenLockEnabled = true;
                DeviceDisplay.KeepScreenOn = true;
            }
            else
            {
                parametres.AutoScreenLockEnabled = false;
                DeviceDisplay.KeepScreenOn = false;
            }

            await App.Database.SaveParametreAsync(parametre);
        }

        async void SwitchPanierLock_Toggled(object sender, ToggledEventArgs e)
        {
            // Copies the bound row's flag onto parametres, then saves the bound row.
            Models.Parametre parametre = (sender as Switch).BindingContext as Models.Parametre;
            if (parametre.PanierLocked == true)
            {
                parametres.PanierLocked = true;
            }
            else
            {
                parametres.PanierLocked = false;
            }

            await App.Database.SaveParametreAsync(parametre);
        }

        async void PanierEmptyConfirm_Toggled(object sender, ToggledEventArgs e)
        {
            // Same pattern as the lock switch: the flag is copied to parametres and the bound row
            // is saved.
            Models.Parametre parametre = (sender as Switch).BindingContext as Models.Parametre;
            if (parametre.EmptyCartConfirm == true)
            {
                parametres.EmptyCartConfirm = true;
            }
            else
            {
                parametres.EmptyCartConfirm = false;
            }

            await App.Database.SaveParametreAsync(parametre);
        }

        /// <summary>
        /// StateChanged fires for both checking and unchecking, so only the button that became
        /// checked does any work. Each Panier is saved in turn before the Parametre, so a failure
        /// mid-loop leaves earlier rows resized while NameTextSize keeps its old value.
        /// </summary>
        async void rbtnSmall_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (rbtnSmall.IsChecked.GetValueOrDefault())
            {
                foreach (Models.Panier panier in DB_PanierList)
                {
                    panier.NameFontSize = 14;
                    await App.Database.SavePanierAsync(panier);
                }
                parametres.NameTextSize = "14";
                await App.Database.SaveParametreAsync(parametres);
            }
        }

        /// <summary>
        /// Same flow as the small size, using 16.
        /// </summary>
        async void rbtnMedium_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (rbtnMedium.IsChecked.GetValueOrDefault())
            {
                foreach (Models.Panier panier in DB_PanierList)
                {
                    panier.NameFontSize = 16;
                    await App.Database.SavePanierAsync(panier);
                }

                parametres.NameTextSize = "16";
                await App.Database.SaveParametreAsync(parametres);
            }
        }

        /// <summary>
        /// Same flow, using 18, the size also used when none is stored.
        /// </summary>
        async void rbtnGreat_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (rbtnGreat.IsChecked.GetValueOrDefault())
            {
                foreach (Models.Panier panier in DB_PanierList)
                {
                    panier.NameFontSize = 18;
                    await App.Database.SavePanierAsync(panier);
                }
                parametres.NameTextSize = "18";
                await App.Database.SaveParametreAsync(parametres);
            }
        }

        /// <summary>
        /// Same flow, using 20, the largest size.
        /// </summary>
        async void rbtnSuperGreat_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (rbtnSuperGreat.IsChecked.GetValueOrDefault())
            {
                foreach (Models.Panier panier in DB_PanierList)
                {
                    panier.NameFontSize = 20;
                    await App.Database.SavePanierAsync(panier);
                }
                parametres.NameTextSize = "20";
                await App.Database.SaveParametreAsync(parametres);
            }
        }

        async void picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // App.ctrLang is shared through App, so the count persists across page instances. Only
            // counts above 1 react, which skips the first change, such as one raised when the
            // constructor sets SelectedIndex. After that, each change locks the picker and button
            // for one second while showing please_wait, then re-enables both.
            App.ctrLang++;
                if(App.ctrLang > 1)
                {
                    picker.IsEnabled = false;
                    btnSaveLanguage.IsEnabled = false;
                    btnSaveLanguage.Text = AppResources.please_wait;
                    await Task.Delay(1000);
                    picker.IsEnabled = true;
                    btnSaveLanguage.IsEnabled = true;
                    btnSaveLanguage.Text = AppResources.Save;
                }
        }

        async void btnSaveLanguage_Clicked(object sender, EventArgs e)
        {
                // Acts only while a language change is pending. It clears App.ArticleCatFilter and
                // shows the warning. It then waits two seconds after the alert closes before
                // disabling the button and clearing the flag, so a second tap in that window shows
                // the alert again.
                if (App.Languagechanged)
                {
                    App.ArticleCatFilter = null;

                    await DisplayAlert(AppResources.Avertissement, AppResources.ParametreDestPage_L12, "OK");
                    await Task.Delay(2000);
                    btnSaveLanguage.IsEnabled = false;
                    App.Languagechanged = false;
                }
        }

        async void SwipeSwich_Toggled(object sender, ToggledEventArgs e)
        {
            // Copies HideSwipeHelper from the bound row onto parametres and saves the bound row.
            Models.Parametre parametre = (sender as Switch).BindingContext as Models.Parametre;
            if (parametre.HideSwipeHelper == true)
            {
                parametres.HideSwipeHelper = true;
            }
            else
            {
                parametres.HideSwipeHelper = false;
            }

            await App.Database.SaveParametreAsync(parametre);
        }

        async void LogoOnOffSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            Models.Parametre parametre = (sender as Switch).BindingContext as Models.Parametre;

            // A visible logo gives each loaded ListeAchats a LogoColWidth of 55, and a hidden one
            // gives 0, which collapses the column. Every row is saved one by one before the
            // Parametre is saved.
            if (parametre.LogoIsVisible == true)
            {
                parametre.LogoIsVisible = true;
                foreach (ListeAchats lstachat in DB_ListeAchatsList)
                {
                    lstachat.LogoColWidth = 55;
                    await App.Database.SaveListeAchatsAsync(lstachat);
                }
            }
            else
            {
                parametre.LogoIsVisible = false;
                foreach (ListeAchats listeachats in DB_ListeAchatsList)
                {
                    listeachats.LogoColWidth = 0;
                    await App.Database.SaveListeAchatsAsync(listeachats);
                }
            }
            await App.Database.SaveParametreAsync(parametre);
        }

    }
}
