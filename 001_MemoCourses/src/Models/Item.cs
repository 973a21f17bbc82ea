namespace MemoCourses.Models
{
    /// <summary>
    /// An entry of the items and units screens; the data store keeps it as a Unit row.
    /// </summary>
    public class Item
    {
        public string Text { get; set; }
    }
}
