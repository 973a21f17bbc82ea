// Stands in for Syncfusion.Buttons.XForms (not served for this build): the radio group and radio
// buttons the settings page and the transfer popups show. Setting IsChecked, from code or by the
// user (a test sets it), raises StateChanged; a radio button that becomes checked unchecks the
// other radio buttons of its SfRadioGroup, each of which raises StateChanged too.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(bool? isChecked) => IsChecked = isChecked;
        public bool? IsChecked { get; }
    }

    public class ToggleButton : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked",
            typeof(bool?), typeof(ToggleButton), false, propertyChanged: (b, o, n) => ((ToggleButton)b).OnCheckedChanged((bool?)n));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ToggleButton));
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ToggleButton), 14d);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ToggleButton), Color.Default);
        public static readonly BindableProperty LineBreakModeProperty =
            BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(ToggleButton), LineBreakMode.NoWrap);

        // The XAML compiler reads a property's type from its owner; it can't put an <x:Boolean> into
        // a bool? (PopUpTransferArtFav sets ToggleButton.IsChecked so), so the owner says bool here
        // and SfRadioButton.IsChecked gives the bool? the app's code reads.
        public static bool GetIsChecked(BindableObject b) => (bool?)b.GetValue(IsCheckedProperty) == true;
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        protected virtual void OnCheckedChanged(bool? isChecked) => StateChanged?.Invoke(this, new StateChangedEventArgs(isChecked));
    }

    public class SfRadioButton : ToggleButton
    {
        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

        protected override void OnCheckedChanged(bool? isChecked)
        {
            if (isChecked == true && Parent is SfRadioGroup group)
                foreach (var other in group.Children.OfType<SfRadioButton>().Where(r => r != this)) other.IsChecked = false;
            base.OnCheckedChanged(isChecked);
        }
    }

    public class SfRadioGroup : StackLayout { }
}
