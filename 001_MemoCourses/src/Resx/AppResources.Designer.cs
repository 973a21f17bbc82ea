// Strongly typed access to the string resources in AppResources.resx (neutral = French) and its
// .it/.en satellites, in the shape of Visual Studio's PublicResXFileCodeGenerator: ResourceManager,
// Culture, and a property for each key that the code calls (the XAML reads its keys through
// TranslateExtension). Each property looks up the resource named after itself.
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace MemoCourses.Resx
{
    public class AppResources
    {
        static ResourceManager resourceMan;
        public static ResourceManager ResourceManager => resourceMan ??= new ResourceManager("MemoCourses.Resx.AppResources", typeof(AppResources).Assembly);
        /// <summary>Culture for the lookups; null means the current UI culture.</summary>
        public static CultureInfo Culture { get; set; }
        static string S([CallerMemberName] string name = null) => ResourceManager.GetString(name, Culture);

        public static string AboutPage_SL01 => S();
        public static string Annuler => S();
        public static string ArticleEntry_SL00 => S();
        public static string ArticleEntry_SL01 => S();
        public static string ArticleEntry_SL02 => S();
        public static string ArticleEntry_SL03 => S();
        public static string ArticleEntry_SL04 => S();
        public static string ArticleEntry_SL05 => S();
        public static string ArticleEntry_SL06 => S();
        public static string ArticleEntry_SL08 => S();
        public static string ArticleEntry_SL09 => S();
        public static string Attention => S();
        public static string Avertissement => S();
        public static string Backup_BackupPage_SL01 => S();
        public static string Backup_BackupPage_SL02 => S();
        public static string Backup_BackupPage_SL03 => S();
        public static string Backup_BackupPage_SL04 => S();
        public static string Backup_BackupPage_SL05 => S();
        public static string Backup_BackupPage_SL06 => S();
        public static string Backup_BackupPage_SL07 => S();
        public static string Backup_BackupPage_SL08 => S();
        public static string Backup_BackupPage_SL09 => S();
        public static string Backup_BackupPage_SL10 => S();
        public static string Backup_BackupPage_SL11 => S();
        public static string Backup_DatabasePage_SL01 => S();
        public static string Backup_DatabasePage_SL02 => S();
        public static string Backup_DatabasePage_SL03 => S();
        public static string CategorieEntry_SL01 => S();
        public static string CategorieEntry_SL02 => S();
        public static string CategorieEntry_SL03 => S();
        public static string CategorieEntry_SL04 => S();
        public static string DestinataireEntry_SL01 => S();
        public static string DestinataireEntry_SL02 => S();
        public static string DestinataireEntry_SL03 => S();
        public static string DestinataireEntry_SL04 => S();
        public static string English => S();
        public static string FidelityCardScanPage_SL01 => S();
        public static string FidelityCardScanPage_SL02 => S();
        public static string FidelityCardViewPage_SL01 => S();
        public static string French => S();
        public static string ImageBingPage_L01 => S();
        public static string ImageBingPage_L02 => S();
        public static string Information => S();
        public static string Italiano => S();
        public static string ListeAchatsPage_SL01 => S();
        public static string ListeAchatsPage_SL02 => S();
        public static string ListeAchatsPage_SL04 => S();
        public static string ListeAchatsPage_SL05 => S();
        public static string ListeAchatsPage_SL06 => S();
        public static string ListeAchatsPage_SL07 => S();
        public static string ListeAchatsPage_SL08 => S();
        public static string ListeAchatsPage_SL09 => S();
        public static string ListeAchatsPage_SL10 => S();
        public static string ListeAchatsPage_SL502 => S();
        public static string MenuPage_SL29 => S();
        public static string MenuPage_SL30 => S();
        public static string MenuPage_SL31 => S();
        public static string MenuPage_SL32 => S();
        public static string MenuPage_SL33 => S();
        public static string MenuPage_SL34 => S();
        public static string MenuPage_SL35 => S();
        public static string MenuPage_SL36 => S();
        public static string MenuPage_SL37 => S();
        public static string MenuPage_SL38 => S();
        public static string MenuPage_SL39 => S();
        public static string MenuPage_SL40 => S();
        public static string MenuPage_SL41 => S();
        public static string Modifier => S();
        public static string Non => S();
        public static string Oui => S();
        public static string Panier_achatsPage_SL01 => S();
        public static string Panier_achatsPage_SL02 => S();
        public static string Panier_achatsPage_SL03 => S();
        public static string Panier_achatsPage_SL04 => S();
        public static string Panier_achatsPage_SL05 => S();
        public static string Panier_achatsPage_SL06 => S();
        public static string Panier_achatsPage_SL07 => S();
        public static string Panier_achatsPage_SL09 => S();
        public static string Panier_achatsPage_SL10 => S();
        public static string Panier_achatsPage_SL12 => S();
        public static string Panier_achatsPage_SL13 => S();
        public static string Panier_achatsPage_SL14 => S();
        public static string Panier_achatsPage_SL15 => S();
        public static string Panier_achatsPage_SL16 => S();
        public static string Panier_panierPage_SL16 => S();
        public static string Panier_panierPageSL01 => S();
        public static string PanierEntrySL02 => S();
        public static string PanierEntrySL03 => S();
        public static string PanierEntrySL04 => S();
        public static string PanierHistPage_SL01 => S();
        public static string PanierHistPage_SL02 => S();
        public static string PanierHistPage_SL03 => S();
        public static string ParametreDestPage_L12 => S();
        public static string please_wait => S();
        public static string PopUpTransferArt_SL01 => S();
        public static string PopUpTransferArt_SL02 => S();
        public static string PopUpTransferArt_SL03 => S();
        public static string PopUpTransferArt_SL04 => S();
        public static string PopUpTransferArtFav_SL01 => S();
        public static string PopUpTransferArtFav_SL02 => S();
        public static string PopUpTransferArtFav_SL03 => S();
        public static string PopUpTransferArtFav_SL04 => S();
        public static string PopUpTransferArtFav_SL05 => S();
        public static string PopUpTransferArtFav_SL06 => S();
        public static string Save => S();
    }
}
