/*
 * Page model for the basket screen that only sets its Title to "Panier".
 */
namespace MemoCourses.ViewModels
{
    class PanierViewModel : BaseViewModel
    {
        public PanierViewModel()
        {
            Title = "Panier";
        }
    }
}
