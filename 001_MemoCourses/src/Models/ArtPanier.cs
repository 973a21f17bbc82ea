using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// A list's own copy of one catalogue article, with its favourite and active flags.
    /// </summary>
    public class ArtPanier
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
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
        public bool IsChk { get; set; }
        public bool IsFav { get; set; }
        public bool IsActive { get; set; }
        public string ColorChkBox { get; set; }

        public ArtPanier() { }

        /// <summary>
        /// Argument order of ArticleEntry's call, which gives each list a row for a new article.
        /// </summary>
        public ArtPanier(string nomListe, string name, string nomCat, int ordreCat, string uniteMesure,
            float prix, float qteArt, bool isChk, bool qteVisible, string note, float totalArt,
            bool totalVisible, bool isFav, bool isActive, string colorChkBox)
        {
            NomListe = nomListe; Name = name; NomCat = nomCat; OrdreCat = ordreCat; UniteMesure = uniteMesure;
            Prix = prix; QteArt = qteArt; IsChk = isChk; QteVisible = qteVisible; Note = note; TotalArt = totalArt;
            TotalVisible = totalVisible; IsFav = isFav; IsActive = isActive; ColorChkBox = colorChkBox;
        }
    }
}
