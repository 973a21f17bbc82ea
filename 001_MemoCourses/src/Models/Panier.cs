using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// An article placed on a list: InOut "Out" is still to buy, "In" is ticked, in the cart.
    /// </summary>
    public class Panier
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string NomListe { get; set; }
        public string Name { get; set; }
        public string NomCat { get; set; }
        public int OrdreCat { get; set; }
        public string UniteMesure { get; set; }
        public string Note { get; set; }
        public float QteArt { get; set; }
        public float Prix { get; set; }
        public float TotalArt { get; set; }
        public bool TotalVisible { get; set; }
        public string InOut { get; set; }
        public bool IsChk { get; set; }
        public string Separator { get; set; }
        public double NameFontSize { get; set; }
        public string ColorChkBox { get; set; }
        public bool IsMoved { get; set; }
        public string CreationDate { get; set; }
    }
}
