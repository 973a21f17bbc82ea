using System;
using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// One recorded price of an article in a list; the columns are those of the CREATE TABLE
    /// HistPrix statement.
    /// </summary>
    public class HistPrix
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string NomListe { get; set; }
        public string Name { get; set; }
        public DateTime DateModif { get; set; }
        public float Prix { get; set; }
    }
}
