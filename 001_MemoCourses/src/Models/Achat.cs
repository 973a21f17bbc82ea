namespace MemoCourses.Models
{
    /// <summary>
    /// One row of the list, cart and favourites screens, built in memory from Panier or ArtPanier
    /// and the article picture; not a table.
    /// </summary>
    public class Achat
    {
        public string NomListe { get; set; }
        public string Name { get; set; }
        public float QteArt { get; set; }
        public float Prix { get; set; }
        public float TotalArt { get; set; }
        public bool TotalVisible { get; set; }
        public bool QteVisible { get; set; }
        public string Note { get; set; }
        public string NomCat { get; set; }
        public int OrdreCat { get; set; }
        public string UniteMesure { get; set; }
        public string InOut { get; set; }
        public bool IsChk { get; set; }
        public bool IsFav { get; set; }
        public string Separator { get; set; }
        public double NameFontSize { get; set; }
        public byte[] ImageArt { get; set; }
        public string ColorChkBox { get; set; }
    }
}
