// Stands in for ZXing.Net.Mobile.Forms (not served for this build; ZXing.Net itself is): the
// barcode image view and the scanner page of the loyalty-card pages.
// - ZXingBarcodeImageView encodes BarcodeValue in BarcodeFormat with ZXing.Net whenever either is
//   set, as the device renderer does, so a value the format can't carry fails the same way (the
//   writer's exception comes out of the setter). Matrix holds the encoded bars for a renderer.
// - ZXingScannerPage: the camera is a device. When the page appears it starts scanning: it reads
//   the picture file named by the environment variable STUB_SCAN_PICTURE (PNG or JPEG, decoded
//   with SkiaSharp) and decodes it with ZXing.Net; a barcode found raises OnScanResult with the
//   real ZXing.Result while IsScanning. No setting, or nothing found: no result.
using System;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : View
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat),
            typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Encode);
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue),
            typeof(string), typeof(ZXingBarcodeImageView), propertyChanged: Encode);
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions),
            typeof(EncodingOptions), typeof(ZXingBarcodeImageView), defaultValueCreator: b => new EncodingOptions());

        public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }
        public string BarcodeValue { get => (string)GetValue(BarcodeValueProperty); set => SetValue(BarcodeValueProperty, value); }
        public EncodingOptions BarcodeOptions { get => (EncodingOptions)GetValue(BarcodeOptionsProperty); set => SetValue(BarcodeOptionsProperty, value); }

        /// <summary>The bars of the shown barcode; null while there is no value.</summary>
        public BitMatrix Matrix { get; private set; }

        static void Encode(BindableObject b, object o, object n)
        {
            var view = (ZXingBarcodeImageView)b;
            view.Matrix = null;
            if (view.BarcodeValue != null)
                view.Matrix = new BarcodeWriterGeneric { Format = view.BarcodeFormat, Options = view.BarcodeOptions }.Encode(view.BarcodeValue);
        }
    }

    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public event ScanResultDelegate OnScanResult;
        public bool IsScanning { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            var path = Environment.GetEnvironmentVariable("STUB_SCAN_PICTURE");
            if (string.IsNullOrEmpty(path)) return;
            using (var picture = SKBitmap.Decode(path))
            using (var bgra = picture?.Copy(SKColorType.Bgra8888))
            {
                if (bgra == null) { Console.Error.WriteLine($"ZXingScannerPage: cannot read the picture {path}"); return; }
                var reader = new BarcodeReaderGeneric { AutoRotate = true, Options = { TryHarder = true } };
                var result = reader.Decode(bgra.Bytes, bgra.Width, bgra.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                if (result != null && IsScanning) OnScanResult?.Invoke(result);
            }
        }
    }
}
