namespace MemoCourses.ViewModels
{
    /// <summary>
    /// Categories screen model: the binding context of CategoriePage, which takes its title from
    /// its resource.
    /// </summary>
    class CategorieViewModel : BaseViewModel
    {
    }
}
