/*
 * Binding converter from a hex colour string to a Xamarin.Forms Color. Any string goes through
 * Color.FromHex, while null or any value that is not a string yields Color.Default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MemoCourses.ViewModels
{
    class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string hexaColor)
            {
                return Color.FromHex(hexaColor);
            }

            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
