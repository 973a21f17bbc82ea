/*
 * Maps the settings to a SQLite table through sqlite-net attributes; FavoriListPage takes the
 * first row returned and reads its sort flag from that row alone.
 */
using SQLite;

namespace MemoCourses.Models
{
    /// <summary>
    /// The settings, one row. Language is "FR", "IT", "EN" or "" (not chosen yet); the SortCat
    /// flags are "T" (grouped by category) or "F" (alphabetical).
    /// </summary>
    public class Parametre
    {
        /// <summary>
        /// sqlite-net assigns ID on insert, so a new Parametre saved with ID 0 gets the next free
        /// number.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Language { get; set; }
        public bool AutoScreenLockEnabled { get; set; }
        public string AutoScreenLockTxtColor { get; set; }
        public bool DarkModeEnabled { get; set; }
        public string DarkModeTxtColor { get; set; }
        public bool HelpScreensEnabled { get; set; }
        public string HelpScreenTxtColor { get; set; }
        public string NameTextSize { get; set; }
        public bool TriAlpha { get; set; }
        public string SortCat { get; set; }
        public string SortCatFav { get; set; }
        /// <summary>
        /// FavoriListPage groups its list by category only when this is exactly "T"; any other
        /// value, null included, gives the plain alphabetical order.
        /// </summary>
        public string SortCatListFav { get; set; }
        public string SortCatArt { get; set; }
        public bool PanierLocked { get; set; }
        public bool PanierLockedOn { get; set; }
        public bool EmptyCartConfirm { get; set; }
        public bool StopModifAchats { get; set; }
        public bool StopModifAchatsOn { get; set; }
        public bool HideSwipeHelper { get; set; }
        public string WallpaperName { get; set; }
        public bool SaveTotalCart { get; set; }
        public bool ClearCart { get; set; }
        public bool LogoIsVisible { get; set; }
        public bool SaveDB { get; set; }
    }
}
