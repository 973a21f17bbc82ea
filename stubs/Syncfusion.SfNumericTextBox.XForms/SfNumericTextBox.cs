// Stands in for Syncfusion.SfNumericTextBox.XForms (not served for this build): a numeric entry.
// The cart rows use it read-only to show an article's total: Text shows Value formatted with
// FormatString in the current culture (3.5 with "0.00 €" shows "3.50 €").
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericTextBox.XForms
{
    public class SfNumericTextBox : Entry
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericTextBox), propertyChanged: Show);
        public static readonly BindableProperty FormatStringProperty =
            BindableProperty.Create(nameof(FormatString), typeof(string), typeof(SfNumericTextBox), propertyChanged: Show);
        public static readonly BindableProperty MaximumNumberDecimalDigitsProperty =
            BindableProperty.Create(nameof(MaximumNumberDecimalDigits), typeof(int), typeof(SfNumericTextBox), 2);

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string FormatString { get => (string)GetValue(FormatStringProperty); set => SetValue(FormatStringProperty, value); }
        public int MaximumNumberDecimalDigits { get => (int)GetValue(MaximumNumberDecimalDigitsProperty); set => SetValue(MaximumNumberDecimalDigitsProperty, value); }

        static void Show(BindableObject b, object o, object n)
        {
            var box = (SfNumericTextBox)b;
            box.Text = box.Value is IFormattable f ? f.ToString(box.FormatString, CultureInfo.CurrentCulture) : box.Value?.ToString();
        }
    }
}
