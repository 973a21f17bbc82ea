/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AidePage02 : ContentPage
    {
        public AidePage02()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
