/*
 * Page code-behind whose constructor only loads its XAML layout, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AidePage06 : ContentPage
    {
        public AidePage06()
        {
            InitializeComponent();
        }
    }
}
