/*
 * Shows a loyalty card's number as a barcode when the page appears. OnAppearing reads the bound
 * ListeAchats, picks a barcode format from the number's length, and stores the number and format
 * in shared App fields. viewresult then draws the barcode from those fields, while an unrecognised
 * length only raises an alert.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using MemoCourses.Models;
using ZXing.Net.Mobile.Forms;
using ZXing;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FidelityCardViewPage : ContentPage
    {
        public interface IBrightnessService
        {
            void SetBrightness(float brightness);

            void SetBrightness(double v);
        }

        public ListeAchats currentListeAchat = new ListeAchats();

		public FidelityCardViewPage ()
		{
			InitializeComponent ();
		}
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // BindingContext must be a ListeAchats with a non-null BarCNum, or the cast or the
            // Length read below throws.
            currentListeAchat = (ListeAchats)BindingContext;

            App._barcode = currentListeAchat.BarCNum;

            bool unknown_barcode = false;          
            switch (App._barcode.Length)
            {
                case 6:
                    App._barcodeformat = BarcodeFormat.CODE_128;
                    break;

                case 12:
                    App._barcodeformat = BarcodeFormat.EAN_13;
                    // A 12-digit number is padded to EAN-13 length, so "123456789012" becomes
                    // "0123456789012".
                    App._barcode = "0" + App._barcode;
                    break;

                case 13:
                    App._barcodeformat = BarcodeFormat.EAN_13;
                    break;

                case 19:
                    App._barcodeformat = BarcodeFormat.CODE_128;
                    break;

                default:
                    unknown_barcode = true;
                    await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.FidelityCardViewPage_SL01, "OK");
                    break;
            }

            if (!unknown_barcode)
                // normal check
                viewresult();
        }
        void viewresult()
        {
            // Set everything back to null
            barcode.BarcodeValue = null;
            // Reads the App fields that OnAppearing has just set, so this must run after them.
            barcode.BarcodeFormat = App._barcodeformat;
            barcode.BarcodeValue = App._barcode;
            barcode.BarcodeOptions.Width = 900;
            barcode.BarcodeOptions.Height = 300;
            barcode.IsVisible = true;
        }
    }
}
