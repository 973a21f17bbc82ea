/*
 * Turns bound picture bytes into a thumbnail ImageSource for the view. Convert shrinks the bytes
 * through ResizeImageAsync and ImageResizer so the longer side is 50 pixels, then wraps the
 * result. Any value that is not a byte array gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Xamarin.Forms;

namespace MemoCourses.ViewModels
{
    class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            byte[] bytes = value as byte[];
            ImageSource result = null;

            if (bytes != null)
            {
                // The resize is awaited synchronously here, so a binding gets a finished picture.
                byte[] resizedbytes = ResizeImageAsync(new MemoryStream(bytes)).Result;

                // Each load gets a fresh stream, so a cell shown again reads the picture from its
                // start.
                result = ImageSource.FromStream(() => new MemoryStream(resizedbytes));
                

            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion runs one way only; binding a value back from the view throws.
            throw new NotSupportedException();
        }

        protected async Task<byte[]> ResizeImageAsync(Stream stream)
        {
            byte[] inputBytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // CopyTo reads from the stream's current position, so the fresh MemoryStream
                // passed in yields all its bytes.
                stream.CopyTo(memoryStream);
                inputBytes = memoryStream.ToArray();
            }

            byte[] resizedbytes = await ImageResizer.ResizeImage(
                    inputBytes, 50, 50);
            return resizedbytes;
        }
    }
}
