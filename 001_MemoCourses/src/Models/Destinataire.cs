/*
 * Maps recipients to a SQLite table, each row numbered by sqlite-net on insert.
 */
using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// An e-mail recipient.
    /// </summary>
    public class Destinataire
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string NomDest { get; set; }
        public string AdresseMail { get; set; }
    }
}
