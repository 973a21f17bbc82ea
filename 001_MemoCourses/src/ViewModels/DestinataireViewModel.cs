/*
 * A view model with no state of its own beyond the title it sets.
 */
using MemoCourses.Models;

namespace MemoCourses.ViewModels
{
    public class DestinataireViewModel : BaseViewModel
    {
        public DestinataireViewModel()
        {
            Title = "Articles";
        }
    }
}
