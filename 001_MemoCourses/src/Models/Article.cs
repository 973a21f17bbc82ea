using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// An article of the catalogue, the only holder of the article picture.
    /// </summary>
    public class Article
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        public string NomCat { get; set; }
        public string UniteMesure { get; set; }
        public string Note { get; set; }
        public byte[] ImageArt { get; set; }
    }
}
