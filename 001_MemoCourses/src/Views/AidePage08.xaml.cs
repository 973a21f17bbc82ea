/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AidePage08 : ContentPage
    {
        public AidePage08()
        {
            // Builds the XAML-declared controls; must run before any are used.
            InitializeComponent();
        }
    }
}
