/*
 * Code-behind for another Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AidePage03 : ContentPage
    {
        public AidePage03()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
