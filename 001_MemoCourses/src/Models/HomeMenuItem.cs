namespace MemoCourses.Models
{
    /// <summary>
    /// One entry of the side menu.
    /// </summary>
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }
        public string Title { get; set; }
        public string IconFileName { get; set; }
        public bool IsSeparator { get; set; }
    }
}
