namespace MemoCourses.Models
{
    /// <summary>
    /// The side menu ids, in menu order; MenuPage hands them as int to MainPage.NavigateFromMenu,
    /// whose MenuData.MenuItemType names the same values.
    /// </summary>
    public enum MenuItemType
    {
        Listes,
        Favoris,
        Articles,
        Categories,
        Tri_des_categories,
        Choix_des_categories,
        Unites_mesure,
        Destinataire,
        Backup_Restore,
        FidelityCard,
        Aide,
        Parametres,
        About
    }
}
