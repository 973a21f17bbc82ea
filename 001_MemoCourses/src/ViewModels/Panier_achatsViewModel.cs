/*
 * A content page, not a view model, whose constructor only sets its Title to "Panier".
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace MemoCourses.ViewModels
{
    public class Panier_achatsViewModel : ContentPage
    {
        public Panier_achatsViewModel()
        {
            Title = "Panier";

        }
    }
}
