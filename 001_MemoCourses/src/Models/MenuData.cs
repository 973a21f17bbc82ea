using M = MemoCourses.Models.MenuItemType;

namespace MemoCourses
{
    /// <summary>
    /// MainPage's names for the menu ids of Models.MenuItemType (MainPage sits outside the Models
    /// namespace). Tutorial is the id under which MainPage keeps its first page, the lists page, so
    /// it is the Listes entry; ListAchats has no menu entry.
    /// </summary>
    public static class MenuData
    {
        public enum MenuItemType
        {
            Tutorial = (int)M.Listes,
            Favori = (int)M.Favoris,
            Article = (int)M.Articles,
            Categorie = (int)M.Categories,
            CategorieTri = (int)M.Tri_des_categories,
            CategorieChoix = (int)M.Choix_des_categories,
            Unit = (int)M.Unites_mesure,
            Destinataire = (int)M.Destinataire,
            Backup = (int)M.Backup_Restore,
            FidelityCard = (int)M.FidelityCard,
            Aide = (int)M.Aide,
            Parametre = (int)M.Parametres,
            About = (int)M.About,
            ListAchats
        }
    }
}
