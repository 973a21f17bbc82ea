/*
 * Shows and captures a loyalty-card barcode for the shopping list given as the page's
 * BindingContext. When the page appears, a stored number gets a barcode format from its length and
 * is drawn. The scan button opens a modal camera scanner, and its result is drawn and saved to the
 * database. App._barcode and App._barcodeformat carry the value between these steps, so both must
 * be set before viewresult runs.
 */
using MemoCourses.Helpers;
using MemoCourses.Models;
using MemoCourses.ViewModels;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FidelityCardScanPage : ContentPage
    {
        ZXingScannerPage scanPage;

        public ListeAchats currentListeAchat = new ListeAchats();
        ObservableCollection<ListeAchats> DB_ListeAchatsList = new ObservableCollection<ListeAchats>();
        public FidelityCardScanPage()
        {
            InitializeComponent();
            ReadAllListeAchatsList _items = new ReadAllListeAchatsList();
            DB_ListeAchatsList = _items.GetAllListeAchats();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must be a ListeAchats set before the page appears, since the next
            // line reads BarCNum from it.
            currentListeAchat = (ListeAchats)BindingContext;
            bool unknown_barcode = false;
            if (currentListeAchat.BarCNum != null)
            {
                App._barcode = currentListeAchat.BarCNum;
                // Format comes from digit count: 6 or 19 digits give CODE_128, 13 give EAN_13, and
                // 12 give EAN_13 with a leading zero. Any other length only raises an alert and
                // nothing is drawn.
                switch (App._barcode.Length)
                {
                    case 6:
                        App._barcodeformat = BarcodeFormat.CODE_128;
                        break;
                    case 13:
                        App._barcodeformat = BarcodeFormat.EAN_13;
                        break;
                    case 12:
                        App._barcodeformat = BarcodeFormat.EAN_13;
                        // For example "123456789012" becomes "0123456789012", so the 12-digit
                        // check in viewresult no longer matches and no second zero is added.
                        App._barcode = "0" + App._barcode;
                        break;
                    case 19:
                        App._barcodeformat = BarcodeFormat.CODE_128;
                        break;
                    default:
                        unknown_barcode = true;
                        await DisplayAlert(MemoCourses.Resx.AppResources.Attention, 
                            MemoCourses.Resx.AppResources.FidelityCardScanPage_SL01, "OK");
                        break;
                }
                if (!unknown_barcode)
                {
                    viewresult();
                    ButtonScanDefault.Text = MemoCourses.Resx.AppResources.FidelityCardScanPage_SL02;
                    ButtonScanResult.Text = currentListeAchat.BarCNum;
                }
            }
        }

        async void ButtonScanDefault_Clicked(object sender, EventArgs e)
        {
            App._barcode = "";
            App._barcodeformat = default(BarcodeFormat);
            scanPage = new ZXingScannerPage();
            // Scanning stops at once and the rest runs on the main thread. The modal is popped
            // before the result is drawn and saved.
            scanPage.OnScanResult += (result) => {
                scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () => {
                    await Navigation.PopModalAsync();
                    App._barcode = result.Text;
                    App._barcodeformat = result.BarcodeFormat;
                    viewresult();
                    savecard();
                });
            };
            await Navigation.PushModalAsync(scanPage);
        }
        void viewresult()
        {
            // The value is cleared before the format changes and set again afterwards, so the
            // control never holds the old value under the new format.
            barcode.BarcodeValue = null;
            // 12-digit or UPC-A codes are shown as EAN-13 with a leading zero
            if (App._barcode.Length == 12 | barcode.BarcodeFormat == BarcodeFormat.UPC_A)
            {
                App._barcodeformat = BarcodeFormat.EAN_13;
                App._barcode = "0" + App._barcode;
            }
            barcode.BarcodeFormat = App._barcodeformat;
            barcode.BarcodeValue = App._barcode;
            barcode.BarcodeOptions.Width = 900;
            barcode.BarcodeOptions.Height = 300;
            barcode.IsVisible = true;
            ButtonScanResult.Text = App._barcode;
            ButtonScanResult.FontSize = 16;
        }
        async void savecard()
        {
            // Stores the possibly zero-padded value, so a scanned 12-digit code is saved as 13
            // digits and takes the EAN_13 case on the next visit.
            currentListeAchat.BarCNum = App._barcode;
            await App.Database.SaveListeAchatsAsync(currentListeAchat);
        }
    }
}
