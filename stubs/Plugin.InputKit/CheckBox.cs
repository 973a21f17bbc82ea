// Stands in for Plugin.InputKit's CheckBox (package not served for this build): a StackLayout,
// as the real control, with the bindable IsChecked, Color and Type the app sets. CheckChanged is
// raised only by a user tap (Tap(), which the headless host and tests call), never when a binding
// or code sets IsChecked: the app's handlers rebind the list and would loop otherwise.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : StackLayout
    {
        public enum CheckType { Box, Material }

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false);
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Default);
        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Box);

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CheckType Type { get => (CheckType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }

        public event EventHandler CheckChanged;

        /// <summary>The user taps the box: it flips and says so.</summary>
        public void Tap()
        {
            IsChecked = !IsChecked;
            CheckChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
