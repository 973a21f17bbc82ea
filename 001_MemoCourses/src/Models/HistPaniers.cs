using System;
using System.Globalization;
using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// One saved cart total. The history grid groups the rows by GroupKey, the month of DateModif.
    /// </summary>
    public class HistPaniers
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public DateTime DateModif { get; set; }
        public float TotalPaniers { get; set; }
        [Ignore]
        public string GroupKey => DateModif.ToString("MMMM yyyy", CultureInfo.CurrentUICulture);
    }
}
