// Stand-in for Android.Graphics (Xamarin.Android's bitmap API), which exists only on Android; the
// app's ImageResizer calls it. Only the members it calls, handing on to SkiaSharp: real decoding,
// scaling and JPEG encoding.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        readonly SKBitmap bitmap;
        internal Bitmap(SKBitmap bitmap) => this.bitmap = bitmap;

        public int Width => bitmap.Width;
        public int Height => bitmap.Height;

        public enum CompressFormat { Jpeg = (int)SKEncodedImageFormat.Jpeg }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(src.bitmap.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKFilterQuality.Medium : SKFilterQuality.None));

        /// <summary>Frees the pixels, as Android does; the bitmap is not used afterwards.</summary>
        public void Recycle() => bitmap.Dispose();

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = bitmap.Encode((SKEncodedImageFormat)format, quality))
            {
                if (data == null) return false;
                data.SaveTo(stream);
                return true;
            }
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the bytes are not a picture, as on Android.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bitmap = SKBitmap.Decode(new MemoryStream(data, offset, length));
            return bitmap == null ? null : new Bitmap(bitmap);
        }
    }
}
