using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// A shopping list; NomListe is the key its Panier, ArtPanier and Categotri rows carry.
    /// QtyToBuy, Textcolor and TotalPaniers are computed by the lists page and not stored.
    /// </summary>
    public class ListeAchats
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string NomListe { get; set; }
        public int OrdreListe { get; set; }
        public string BarCNum { get; set; }
        public float TotalAchats { get; set; }
        public bool SeparateurV { get; set; }
        public bool TotalLAV { get; set; }
        public bool DeviseV { get; set; }
        public byte[] ImageShop { get; set; }
        public int LogoColWidth { get; set; }
        [Ignore]
        public float TotalPaniers { get; set; }
        [Ignore]
        public int QtyToBuy { get; set; }
        [Ignore]
        public string Textcolor { get; set; }
    }
}
