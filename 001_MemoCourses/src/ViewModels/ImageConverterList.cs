using System;
using System.Globalization;
using System.IO;
using Android.Graphics;
using Xamarin.Forms;

namespace MemoCourses.ViewModels
{
    /// <summary>
    /// Binding converter that shows stored picture bytes at full size, without resizing.
    /// </summary>
    class ImageConverterList : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            byte[] bytes = value as byte[];
            ImageSource result = null;

            if (bytes != null)
            {
                

                // A fresh stream on every call of the factory, so each load reads the whole picture.
                result = ImageSource.FromStream(() => new MemoryStream(bytes));


            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        
    }
}
