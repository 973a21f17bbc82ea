/*
 * Runs the end-of-shopping options offered in a popup: when it appears, it loads the stored
 * settings and ticks three checkboxes from them. OK acts on each ticked box in turn: it copies the
 * database file to a backup folder, stores the summed cart total as a history record, and empties
 * the cart by resetting its articles and deleting its rows. It then saves the choices back to the
 * settings row, replaces the main page and closes the popup. Cancel only closes the popup, leaving
 * data and settings untouched.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using Plugin.InputKit.Shared.Controls;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using System.Linq;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpEmptyCart : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Settings rows; OnAppearing keeps the first one in parametres, and btnOK_Clicked writes
        /// the user's choices into that same object before saving it.
        /// </summary>
        private ObservableCollection<Parametre> DB_ParametreList = new ObservableCollection<Parametre>();
        private ReadAllParametreList dbparametre = new ReadAllParametreList();

        private ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        private ReadAllListeAchatsList dblisteachats = new ReadAllListeAchatsList();

        private ObservableCollection<Panier> DB_PanierList = new ObservableCollection<Panier>();

        private ObservableCollection<ArtPanier> DB_ArtPanierList = new ObservableCollection<ArtPanier>();

        private HistPaniers newhistpaniers;
        private Parametre parametres;
        private float total_Listes;
        private float total_Paniers;
        private string backupFolder;

        private string dbName = App.DatabaseName;

        private TaskCompletionSource<bool> _taskCompletionSource; // for Popup result

        public PopUpEmptyCart()
        {
            InitializeComponent();

            // The flag stays true while the popup is open and is set back to false only after OK
            // has saved the settings.
            App.first_pass = true;

            // The ring stays hidden until OK starts the work.
            progressRing.IsRunning = false;
            progressRing.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            // At least one settings row must exist, since indexing [0] on an empty list throws.
            DB_ParametreList = dbparametre.GetAllParametre();
            parametres = DB_ParametreList[0];

            if (parametres.SaveDB == true)
            {
                chkBoxSaveDB.IsChecked = true;
            }
            else
            {
                chkBoxSaveDB.IsChecked = false;
            }

            if (parametres.SaveTotalCart == true)
            {
                chkBoxSaveHistory.IsChecked = true;
            }
            else
            {
                chkBoxSaveHistory.IsChecked = false;
            }

            if (parametres.ClearCart == true)
            {
                chkBoxEmptyCart.IsChecked = true;
            }
            else
            {
                chkBoxEmptyCart.IsChecked = false;
            }

            // When neither history saving nor cart clearing is stored, emptying the cart is
            // offered by default and history saving is left unticked, overriding the two checks
            // above.
            if (parametres.SaveTotalCart == false && parametres.ClearCart == false)
            {
                chkBoxEmptyCart.IsChecked = true;
                chkBoxSaveHistory.IsChecked = false;               
            }


        }

        async void btnCancel_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void btnOK_Clicked(object sender, EventArgs e)
        {
            _taskCompletionSource = new TaskCompletionSource<bool>();

            // start ring circule
            Device.BeginInvokeOnMainThread(() =>
            {
                progressRing.IsRunning = true;
                progressRing.IsVisible = true;
            });

            // sauvegarde BD
            if (chkBoxSaveDB.IsChecked == true)
            {
                parametres.SaveDB = true;

                // backup BD
                backupFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Backup");
                if (!Directory.Exists(backupFolder))
                {
                    Directory.CreateDirectory(backupFolder);
                }

                // The database file and its backup share the same name; the backup lives in a
                // Backup subfolder of LocalApplicationData.
                var dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), dbName);
                var backupFilePath = Path.Combine(backupFolder, dbName);

                // Nothing is copied if the database file is missing. Any old backup is deleted
                // first, because File.Copy without the overwrite flag throws when the target
                // exists.
                if (File.Exists(dbPath))
                {
                    if (File.Exists(backupFilePath))
                    {
                        File.Delete(backupFilePath);
                    }
                    File.Copy(dbPath, backupFilePath);
                }
            }
            else
            {
                parametres.SaveDB = false;
            }

            // sauvegarde Historique des paniers dans un fichier

            if (chkBoxSaveHistory.IsChecked == true)
            {
                parametres.SaveTotalCart = true;

                ReadAllPanierList dbpanier = new ReadAllPanierList();
                DB_PanierList = dbpanier.GetAllPanier();

                DB_ListeAchatsList = dblisteachats.GetAllListeAchats();
                total_Listes = 0;
                total_Paniers = 0;

                // Each list's TotalPaniers is the sum of quantity times price over its "In" cart
                // rows, and total_Paniers adds all lists together. For example, rows 2 × 1.5 and 1
                // × 3 give 6 for that list. Cart rows whose list name matches no list are not
                // counted.
                foreach (var item in DB_ListeAchatsList)
                {
                    item.TotalAchats = 0;
                    item.TotalPaniers = 0;

                    var paniers = DB_PanierList.Where(x => x.NomListe == item.NomListe && x.InOut == "In");

                    if (paniers.Any())
                    {
                        foreach (var panier in paniers)
                        {
                            item.TotalPaniers = item.TotalPaniers + (panier.QteArt * panier.Prix);
                        }
                    }

                    total_Paniers = total_Paniers + item.TotalPaniers;
                }

                // One history record is written per OK, stamped with local time and holding only
                // the grand total.
                var currentDate = DateTime.Now;
                newhistpaniers = new HistPaniers();
                newhistpaniers.DateModif = currentDate;
                newhistpaniers.TotalPaniers = total_Paniers;
                await App.Database.SaveHistPaniersAsync(newhistpaniers);

            }
            else
            {
                parametres.SaveTotalCart = false;
            }

            // raz panier
            if (chkBoxEmptyCart.IsChecked == true)
            {
                parametres.ClearCart = true;

                // raz IsChk de ArtPanier
                ReadAllArtPanierList dbartpanier = new ReadAllArtPanierList();
                DB_ArtPanierList = dbartpanier.GetAllArtPanier();
                // The cart rows are read again here, so the matching below uses the current rows.
                DB_PanierList = new ReadAllPanierList().GetAllPanier();

                foreach (var item in DB_ArtPanierList)
                {
                    // Items are matched to cart rows by list and name, so only the articles of the
                    // emptied carts are reset.
                    var paniers = DB_PanierList.Any(x => x.NomListe == item.NomListe && x.Name == item.Name  && x.InOut == "In");
                    // A matched article is unticked, its quantity set to 0 and its quantity field
                    // hidden, then saved one at a time.
                    if (paniers == true)
                    {
                        item.IsChk = false;
                        item.QteArt = 0;
                        item.QteVisible = false;
                        await App.Database.SaveArtPanierAsync(item);
                    }
                }

                // raz Panier
                ReadAllPanierList dbpanier = new ReadAllPanierList();
                DB_PanierList = dbpanier.GetAllPanier();

                // Only rows marked "In" are deleted; rows with any other InOut value are kept.
                var selectedPaniers = DB_PanierList.Where(x => x.InOut == "In");

                foreach (var item in selectedPaniers)
                {
                    await App.Database.DeletePanierAsync(item);
                }

                // stop ring circule
                Device.BeginInvokeOnMainThread(() =>
                {
                    progressRing.IsRunning = false;
                    progressRing.IsVisible = false;
                });

                // This confirmation appears only when the cart was emptied.
                await DisplayAlert(Resx.AppResources.Information, Resx.AppResources.ListeAchatsPage_SL502, "OK");
            }
            else
            {
                parametres.ClearCart = false;
            }

            // Saving the ticked choices lets OnAppearing restore them the next time the popup
            // opens.
            await App.Database.SaveParametreAsync(parametres);

            App.first_pass = false;

            _taskCompletionSource.SetResult(true);

            // stop ring circule
            Device.BeginInvokeOnMainThread(() =>
            {
                progressRing.IsRunning = false;
                progressRing.IsVisible = false;
            });

            // The root page is replaced on the main thread with a fresh MainPage; the popup is
            // closed afterward through the popup navigation stack.
            App.Current.MainPage.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                App.Current.MainPage = new MainPage();
            });

            await PopupNavigation.Instance.PopAsync(true);

        }
    }
}
