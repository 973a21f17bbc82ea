using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// A unit of measure offered in the article entry picker.
    /// </summary>
    public class Unit
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string UniteMesure { get; set; }
    }
}
