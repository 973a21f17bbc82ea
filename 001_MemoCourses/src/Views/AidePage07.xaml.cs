/*
 * Page with no logic of its own; the constructor loads its build-time-compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AidePage07 : ContentPage
    {
        public AidePage07()
        {
            InitializeComponent();
        }
    }
}
