namespace MemoCourses.Models
{
    /// <summary>
    /// An entry of the items and units screens, kept in the in-memory data store.
    /// </summary>
    public class Item
    {
        public string Text { get; set; }
    }
}
