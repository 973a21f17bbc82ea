using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// A category name of the catalogue; other tables refer to it by NomCat.
    /// </summary>
    public class Categorie
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string NomCat { get; set; }
    }
}
