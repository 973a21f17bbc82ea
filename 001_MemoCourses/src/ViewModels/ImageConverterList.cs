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
                

                MemoryStream stream = new MemoryStream(bytes);


                // The same stream instance is handed out on every call of the factory.
                result = ImageSource.FromStream(() => stream);


            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        
    }
}
