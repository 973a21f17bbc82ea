/*
 * Code-behind for another page whose layout is loaded from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AidePage09 : ContentPage
    {
        public AidePage09()
        {
            // Creates the controls declared in this page's XAML.
            InitializeComponent();
        }
    }
}
