namespace MemoCourses.ViewModels
{
    /// <summary>
    /// Categories screen model that only sets the title shown.
    /// </summary>
    class CategorieViewModel : BaseViewModel
    {
        public CategorieViewModel()
        {
            Title = "Categories";
        }
    }
}
