// Stands in for ButtonCircle.FormsPlugin (not served for this build): a round Button whose face is
// an icon named from an icon font. Only the font family and icon name the app sets are kept; the
// device renderer draws the glyph, the rest is Button's.
using ButtonCircle.FormsPlugin.Abstractions.Enums;
using Xamarin.Forms;

namespace ButtonCircle.FormsPlugin.Abstractions.Enums
{
    public enum Fonts { Material }
}

namespace ButtonCircle.FormsPlugin.Abstractions
{
    public class CircleButton : Button
    {
        public static readonly BindableProperty FontIconProperty =
            BindableProperty.Create(nameof(FontIcon), typeof(Fonts), typeof(CircleButton), Fonts.Material);
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(CircleButton));

        public Fonts FontIcon { get => (Fonts)GetValue(FontIconProperty); set => SetValue(FontIconProperty, value); }
        public string Icon { get => (string)GetValue(IconProperty); set => SetValue(IconProperty, value); }
    }
}
