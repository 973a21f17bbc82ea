using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// Order and activation of one category in one list (NomListe).
    /// </summary>
    public class Categotri
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string NomListe { get; set; }
        public string NomCat { get; set; }
        public int OrdreCat { get; set; }
        public bool IsActive { get; set; }
        public string TxtColor { get; set; }
    }
}
