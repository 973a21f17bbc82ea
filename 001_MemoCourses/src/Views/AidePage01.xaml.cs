/*
 * Help tab page that only loads its XAML layout and adds no behaviour of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AidePage01 : ContentPage
    {
        public AidePage01()
        {
            InitializeComponent();
        }
    }
}
