/*
 * Code-behind for a page whose entire content is defined in compiled XAML.
 */
using MemoCourses.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MemoCourses.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class AidePage04 : ContentPage
    {
        public AidePage04 ()
        {
            // Builds the controls declared in the markup.
            InitializeComponent ();
        }
    }
}
