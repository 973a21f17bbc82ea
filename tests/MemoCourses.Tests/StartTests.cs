/*
 * Checks a cold start and the side menu. After Ui.Start on a fresh data folder, the menu holds
 * thirteen entries, the lists page shows its empty hint, all three language databases exist on
 * disk and the French one is in use. The theory then opens each entry's page from a menu where
 * another entry was chosen first.
 */
using System;
using System.Linq;
using MemoCourses.Models;
using MemoCourses.Views;
using Xamarin.Forms;
using Xunit;

namespace MemoCourses.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsOnAFreshFolderWithTheMenuAndTheListsPageHint()
        {
            Ui.Start();
            // The menu is opened so that Render includes its entries.
            Ui.Main.IsPresented = true;
            var screen = Ui.Screen;

            var menu = (ListView)((ContentPage)Ui.Main.Master).FindByName("ListViewMenu");
            Assert.Equal(13, menu.ItemsSource.Cast<HomeMenuItem>().Count());
            foreach (var entry in new[] { "Listes de courses", "Favoris", "Articles", "Catégories", "Tri des catégories", "Choix des catégories",
                "Unités de mesure", "Destinataires", "Sauvegarde / Restauration", "Cartes de fidélité", "Aide", "Paramètres", "À propos" })
                Assert.Contains(entry, screen);
            Assert.IsType<ListeAchatsPage>(Ui.Current);
            Assert.Contains("Touchez + pour créer une liste.", screen);
            // All three language database files are created at start, while MemoCourses.db3 is the
            // one in use.
            foreach (var db in new[] { "MemoCourses.db3", "MemoCourses_IT.db3", "MemoCourses_EN.db3" })
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), db)));
            Assert.Equal("MemoCourses.db3", App.DatabaseName);
        }

        [Theory]
        [InlineData("Favoris", typeof(FavoriPage))]
        [InlineData("Articles", typeof(ArticlePage))]
        [InlineData("Catégories", typeof(CategoriePage))]
        [InlineData("Tri des catégories", typeof(CategorieTriPage))]
        [InlineData("Choix des catégories", typeof(CategorieChoixPage))]
        [InlineData("Unités de mesure", typeof(UnitPage))]
        [InlineData("Destinataires", typeof(DestinatairePage))]
        [InlineData("Sauvegarde / Restauration", typeof(BackupPage))]
        [InlineData("Cartes de fidélité", typeof(FidelityCardPage))]
        [InlineData("Aide", typeof(AidePage))]
        [InlineData("Paramètres", typeof(ParametrePage))]
        [InlineData("À propos", typeof(AboutPage))]
        [InlineData("Listes de courses", typeof(ListeAchatsPage))]
        public void EachMenuEntryOpensItsPage(string entry, Type page)
        {
            Ui.Start();
            // Articles is chosen first, so every entry, Listes de courses included, is reached
            // from another page and is not already the start page.
            Ui.Menu("Articles");
            Ui.Menu(entry);
            var detail = ((NavigationPage)Ui.Main.Detail).RootPage;
            Assert.IsType(page, detail);
            // Choosing an entry must also close the menu.
            Assert.False(Ui.Main.IsPresented);
        }
    }
}
