/*
 * Exercises the lists screen end to end. Start launches the app, seeds two categories and three
 * articles, and creates lists through the + toolbar item with queued answers. Tests then drive
 * toolbar items, card context actions and popups. Assertions compare the rendered Ui.Screen with
 * rows read from the SQLite file through a new connection on each read. Because the page reloads
 * on the thread pool, each step waits with Shown or Ui.WaitFor before checking.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Headless;
using MemoCourses.Models;
using MemoCourses.Resx;
using MemoCourses.Views;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using SkiaSharp;
using SQLite;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xunit;

namespace MemoCourses.Tests
{
    /// <summary>The lists screen: each job from the toolbar, the cards' menus and the popup.</summary>
    public class ListsTests
    {
        /// <summary>
        /// The root of the detail stack, not the current page, so it stays reachable while a list
        /// or history page is pushed on top.
        /// </summary>
        static ListeAchatsPage Page => (ListeAchatsPage)((NavigationPage)Ui.Main.Detail).RootPage;
        static ListView Lists => First<ListView>(Page);

        /// <summary>
        /// Depth-first search that returns the element itself when it matches, or null when nothing
        /// does. Select is lazy, so the search stops at the first subtree that yields a match.
        /// </summary>
        static T First<T>(Element e) where T : Element =>
            e is T t ? t : ((IElementController)e).LogicalChildren.Select(First<T>).FirstOrDefault(x => x != null);

        static T[] All<T>() where T : new()
        {
            // A fresh connection per call, disposed on return, so the reads see committed rows and
            // not in-memory objects. No ordering is requested.
            using var c = new SQLiteConnection(App.DB_PATH);
            return c.Table<T>().ToArray();
        }

        /// <summary>
        /// Filters on NomListe read by reflection; a T without that property throws. The result is
        /// sorted, so comparisons ignore storage order.
        /// </summary>
        static string[] Of<T>(string list, Func<T, string> f) where T : new() =>
            All<T>().Where(x => (string)typeof(T).GetProperty("NomListe").GetValue(x) == list).Select(f).OrderBy(s => s).ToArray();

        // Every list name that the lists and their rows carry.
        static string[] Owners() => All<ListeAchats>().Select(l => l.NomListe).Concat(All<Panier>().Select(p => p.NomListe))
            .Concat(All<ArtPanier>().Select(a => a.NomListe)).Concat(All<Categotri>().Select(c => c.NomListe)).Distinct().OrderBy(s => s).ToArray();

        /// <summary>
        /// Null when nothing has been asked yet.
        /// </summary>
        static string LastAsked => HeadlessPlatform.Questions.LastOrDefault()?.Message;

        // The page refreshes on the thread pool: wait until it lists these names, in this order.
        static void Shown(params string[] names)
        {
            // A null ItemsSource counts as not ready. SequenceEqual makes the order part of the
            // check, and no names waits for an empty page.
            Ui.WaitFor(() => (Lists.ItemsSource as IEnumerable)?.Cast<ListeAchats>().Select(l => l.NomListe).SequenceEqual(names) == true);
            Ui.Settle();
        }

        // Two categories and three articles in the catalogue, lists made with the + icon.
        static void Start(params string[] lists)
        {
            Ui.Start();
            foreach (var c in new[] { "Fruits", "Laitages" })
                App.Database.SaveCategorieAsync(new Categorie { NomCat = c }).Wait();
            foreach (var (a, c) in new[] { ("Pomme", "Fruits"), ("Lait", "Laitages"), ("Yaourt", "Laitages") })
                App.Database.SaveArticleAsync(new Article { Name = a, NomCat = c, UniteMesure = "u" }).Wait();
            // Waits for the empty lists page before the first list is made.
            Shown();
            for (int i = 0; i < lists.Length; i++)
            {
                // Each name is queued before + asks for it. Waiting for the first i + 1 names
                // keeps each creation from overlapping the next.
                Ui.Answer(lists[i]);
                Ui.Tool("plus.png");
                Shown(lists.Take(i + 1).ToArray());
            }
        }

        // Away from the lists page and back: it refreshes from the database.
        static void Back(params string[] names)
        {
            // The old ItemsSource instance is kept, so Shown cannot pass on the stale list before
            // the reload arrives.
            var shown = Lists.ItemsSource;
            Ui.Menu("À propos");
            Ui.Menu("Listes de courses");
            Ui.WaitFor(() => Lists.ItemsSource != shown);
            Shown(names);
        }

        /// <summary>
        /// Saves an item straight to the database with only list, name, state, quantity and price.
        /// The list does not need to exist yet.
        /// </summary>
        static void Item(string list, string name, string inOut, float qte, float prix) =>
            App.Database.SavePanierAsync(new Panier { NomListe = list, Name = name, InOut = inOut, QteArt = qte, Prix = prix }).Wait();

        /// <summary>
        /// Takes the current rows without waiting; First throws if the card is absent.
        /// </summary>
        static Element Card(string list) => HeadlessPlatform.Rows(Lists).First(r => ((ListeAchats)r.BindingContext).NomListe == list);

        static void CardMenu(string list, string action, params object[] answers)
        {
            // Answers are queued before the action runs, since the action's prompt reads them.
            Ui.Answer(answers);
            ((IMenuItemController)((Cell)Card(list)).ContextActions.First(m => m.Text == action)).Activate();
        }

        [Fact]
        public void CreateGivesTheListItsCategoryAndCatalogueRows_EmptyAndUsedNamesRefused()
        {
            Start("Maison");
            Assert.Contains("| Maison | 0 | article(s) à acheter", Ui.Screen);
            // One Categotri row per category, numbered 1 and 2 in the order the categories were
            // saved.
            Assert.Equal(new[] { "Fruits 1", "Laitages 2" }, Of<Categotri>("Maison", c => c.NomCat + " " + c.OrdreCat));
            // One catalogue row per article, carrying its category and that category's order.
            Assert.Equal(new[] { "Lait Laitages 2", "Pomme Fruits 1", "Yaourt Laitages 2" }, Of<ArtPanier>("Maison", a => $"{a.Name} {a.NomCat} {a.OrdreCat}"));
            foreach (var (name, refusal) in new[] { ("", "Veuillez saisir un nom de liste."), ("Maison", "Une liste porte déjà ce nom.") })
            {
                Ui.Answer(name);
                Ui.Tool("plus.png");
                Ui.WaitFor(() => LastAsked == refusal);
            }
            // Both refusals leave a single list and its three catalogue rows.
            Assert.Single(All<ListeAchats>());
            Assert.Equal(3, All<ArtPanier>().Length);
        }

        [Fact]
        public void RenameCarriesTheNameToItemsCatalogueAndCategoryOrder_UsedNameRefused()
        {
            Start("Maison", "Bureau");
            Item("Maison", "Lait", "Out", 1, 2);
            var order = Of<Categotri>("Maison", c => c.NomCat + " " + c.OrdreCat);
            CardMenu("Maison", "Modifier", "Bureau");
            Ui.WaitFor(() => LastAsked == "Une liste porte déjà ce nom.");
            CardMenu("Maison", "Modifier", "Chez moi");
            Shown("Chez moi", "Bureau");
            Assert.Contains("| Chez moi | 1 | article(s) à acheter", Ui.Screen);
            Assert.Equal(order, Of<Categotri>("Chez moi", c => c.NomCat + " " + c.OrdreCat));
            Assert.Equal(3, Of<ArtPanier>("Chez moi", a => a.Name).Length);
            Assert.Equal(new[] { "Lait" }, Of<Panier>("Chez moi", p => p.Name));
            // No row of any table still carries the old name.
            Assert.Equal(new[] { "Bureau", "Chez moi" }, Owners());
        }

        [Fact]
        public void DeleteAfterConfirmationRemovesTheListAndItsRows()
        {
            Start("Maison", "Bureau");
            Item("Maison", "Lait", "In", 1, 2);
            // A refused confirmation keeps both lists.
            CardMenu("Maison", "Supprimer", false);
            Ui.WaitFor(() => LastAsked == "Supprimer cette liste avec ses articles et son panier ?");
            Assert.Equal(2, All<ListeAchats>().Length);
            CardMenu("Maison", "Supprimer", true);
            Shown("Bureau");
            Assert.DoesNotContain("Maison", Ui.Screen);
            // Only Bureau's name is left anywhere, so the deleted list's items, catalogue and
            // category order went with it.
            Assert.Equal(new[] { "Bureau" }, Owners());
        }

        [Fact]
        public void CopyDuplicatesItemsCatalogueAndCategoryOrder_EmptyAndUsedNamesRefused()
        {
            Start("Maison", "Bureau");
            Item("Maison", "Lait", "Out", 2, 1.5f);
            foreach (var c in All<Categotri>().Where(c => c.NomListe == "Maison"))
            {
                // Swaps the order: 3 − 1 = 2 and 3 − 2 = 1, so Fruits becomes 2 and Laitages 1, an
                // order the copy must keep.
                c.OrdreCat = 3 - c.OrdreCat;
                App.Database.SaveCategotriAsync(c).Wait();
            }
            foreach (var (name, refusal) in new[] { ("", "Veuillez saisir un nom de liste."), ("Bureau", "Une liste porte déjà ce nom.") })
            {
                CardMenu("Maison", "Copier la liste", name);
                Ui.WaitFor(() => LastAsked == refusal);
            }
            CardMenu("Maison", "Copier la liste", "Vacances");
            Shown("Maison", "Bureau", "Vacances");
            Assert.Contains("| Vacances | 1 | article(s) à acheter", Ui.Screen);
            Assert.Contains("| Maison | 1 | article(s) à acheter", Ui.Screen);
            Assert.Equal(new[] { "Fruits 2", "Laitages 1" }, Of<Categotri>("Vacances", c => c.NomCat + " " + c.OrdreCat));
            Assert.Equal(Of<ArtPanier>("Maison", a => a.Name), Of<ArtPanier>("Vacances", a => a.Name));
            Assert.Equal(new[] { "Lait Out 2" }, Of<Panier>("Vacances", p => $"{p.Name} {p.InOut} {p.QteArt}"));
            // The source list keeps its item after the copy.
            Assert.Single(Of<Panier>("Maison", p => p.Name));
        }

        [Fact]
        public void OpenShowsTheListsPageWithItsTwoTabsAndName()
        {
            Start("Maison", "Bureau");
            Lists.SelectedItem = Card("Bureau").BindingContext;
            Ui.WaitFor(() => Ui.Current is Panier_achatsPage);
            var page = (PanierPage)Ui.Current.Parent;
            Assert.Equal("Bureau", page.Title);
            Assert.Equal(new[] { "À acheter", "Panier" }, page.Children.Select(c => c.Title));
            Assert.Equal("Bureau", App.currentListeAchat);
            // Without this wait the to-buy tab's refresh would still be running when the test
            // ends.
            Ui.Settle(); // lets the to-buy tab finish its refresh
        }

        [Fact]
        public void ReorderByDragAndSave_TheIconIsOffWithFewerThanTwoLists()
        {
            Start("Maison");
            ToolbarItem sort = Page.ToolbarItems.First(t => (t.IconImageSource as FileImageSource)?.File == "tri_listes.png");
            // With a single list the sort icon is disabled.
            Assert.False(sort.IsEnabled);
            Ui.Answer("Bureau");
            Ui.Tool("plus.png");
            Shown("Maison", "Bureau");
            Assert.True(sort.IsEnabled);
            Ui.Tool("tri_listes.png");
            Ui.WaitFor(() => Ui.Current is ListeAchatTri);
            Ui.Settle();
            // Drags the second card to the top, so Bureau comes before Maison.
            Assert.True(First<Syncfusion.ListView.XForms.SfListView>(Ui.Current).Drag(1, 0));
            Ui.Tool("save.png");
            Shown("Bureau", "Maison");
            Assert.True(Ui.Screen.IndexOf("| Bureau |") < Ui.Screen.IndexOf("| Maison |"));
            // Saving stores the new positions as OrdreListe 1 and 2.
            Assert.Equal(new[] { "Bureau 1", "Maison 2" }, All<ListeAchats>().Select(l => l.NomListe + " " + l.OrdreListe).OrderBy(s => s));
        }

        [Fact]
        public void ShopLogoFromThePickerStoredAt50By50_ACancelledPickChangesNothing()
        {
            Start("Maison", "Bureau");
            Item("Maison", "Lait", "Out", 1, 2);
            // Reloads the page so the card shows Lait's total before the logo steps.
            Back("Maison", "Bureau");
            var photo = Path.Combine(Path.GetDirectoryName(App.DB_PATH), "shop.png");
            using (var bmp = new SKBitmap(200, 200))
            {
                bmp.Erase(SKColors.Red);
                File.WriteAllBytes(photo, bmp.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
            byte[] Logo() => All<ListeAchats>().Single(l => l.NomListe == "Maison").ImageShop;
            var before = Logo();
            try
            {
                // With no stub path, the picker returns nothing: the answer is yes but the stored
                // logo must not change.
                Environment.SetEnvironmentVariable("STUB_PICK_PHOTO", null);
                Ui.Answer(true);
                First<ImageButton>(Card("Maison")).SendClicked();
                Ui.WaitFor(() => LastAsked == "Choisir une photo de la galerie pour cette liste ?");
                Ui.Settle();
                Assert.Equal(before, Logo());
                // Points the stubbed picker at the 200×200 red PNG written above.
                Environment.SetEnvironmentVariable("STUB_PICK_PHOTO", photo);
                Ui.Answer(true);
                First<ImageButton>(Card("Maison")).SendClicked();
                Ui.WaitFor(() => !Logo().SequenceEqual(before));
            }
            finally { Environment.SetEnvironmentVariable("STUB_PICK_PHOTO", null); }
            using (var stored = SKBitmap.Decode(Logo()))
                Assert.Equal((50, 50), (stored.Width, stored.Height));
            Shown("Maison", "Bureau");
            Assert.Equal(Logo(), ((ListeAchats)Card("Maison").BindingContext).ImageShop);
            // Lait's 1 × 2 gives the card total 2.
            Assert.Contains($"| Maison | 1 | article(s) à acheter |  -  | {2:F2} |  €", Ui.Screen);
            Assert.Equal(before, All<ListeAchats>().Single(l => l.NomListe == "Bureau").ImageShop);
            // The card's picture loads again each time its cell shows again.
            var shop = (StreamImageSource)First<ImageButton>(Card("Maison")).Source;
            // Reads the stream twice to check that the source yields a new, readable stream each
            // time.
            for (int load = 0; load < 2; load++)
                using (var picture = shop.Stream(default).Result)
                using (var read = new MemoryStream())
                {
                    picture.CopyTo(read);
                    Assert.Equal(50, SKBitmap.Decode(read.ToArray())?.Width);
                }
        }

        [Fact]
        public void TotalsPerListAndOverall_HiddenWhenZero_ListsWithNothingToBuyGreyed()
        {
            Start("Maison");
            Assert.DoesNotContain("Totaux", Ui.Screen);
            // Bureau's items are saved before the list exists; creating Bureau below picks them
            // up.
            Item("Bureau", "Pomme", "Out", 2, 1.5f);
            Item("Bureau", "Lait", "Out", 1, 2);
            Item("Bureau", "Yaourt", "In", 4, 0.5f);
            Item("Maison", "Lait", "In", 2, 3);
            Ui.Answer("Bureau");
            Ui.Tool("plus.png");
            Shown("Maison", "Bureau");
            var screen = Ui.Screen;
            Assert.Contains("| Maison | 0 | article(s) à acheter\n", screen);
            // Bureau has two items to buy: 2 × 1.5 + 1 × 2 = 5.
            Assert.Contains($"| Bureau | 2 | article(s) à acheter |  -  | {5:F2} |  €", screen);
            // Lists sum to-buy items (5); carts sum In items: Yaourt 4 × 0.5 + Maison's Lait 2 × 3
            // = 8.
            Assert.Contains($"Totaux\nListes :\n{5f:N}\n €\nPaniers :\n{8f:N}\n €", screen);
            // Maison, with nothing to buy, is greyed; Bureau is green.
            Assert.Equal(new[] { "LightGray", "DarkGreen" }, ((IEnumerable)Lists.ItemsSource).Cast<ListeAchats>().Select(l => l.Textcolor));
        }

        [Fact]
        public void CartTotalSavedIntoTheHistory_ViewedAndDeletedOneSelectedOrAll()
        {
            Start("Maison");
            Item("Maison", "Lait", "In", 2, 3);
            Back("Maison");
            // The first day of last month. The two rows below fall on its first and second days,
            // so both land in one group.
            var month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
            App.Database.SaveHistPaniersAsync(new HistPaniers { DateModif = month.AddDays(1), TotalPaniers = 4 }).Wait();
            App.Database.SaveHistPaniersAsync(new HistPaniers { DateModif = month, TotalPaniers = 7 }).Wait();
            Ui.Tool("Enregistrer le total des paniers");
            Ui.WaitFor(() => All<HistPaniers>().Length == 3);
            // The saved total is the current cart: Lait 2 × 3 = 6.
            Assert.Equal(6, All<HistPaniers>().Last().TotalPaniers);
            Ui.Tool("Historique des paniers");
            Ui.WaitFor(() => Ui.Current is PanierHistPage);
            var grid = First<SfDataGrid>(Ui.Current);
            HistPaniers[] Rows() => ((IEnumerable)grid.ItemsSource).Cast<HistPaniers>().ToArray();
            // Rows are shown by date: 7 (day 1), 4 (day 2), then today's 6.
            Assert.Equal(new float[] { 7, 4, 6 }, Rows().Select(h => h.TotalPaniers));
            Assert.Contains("| 6\n", Ui.Screen);
            // Last month's group sums 7 + 4 = 11, and today's group holds 6. The :c format uses
            // the current culture, so the expected text matches whatever the app prints.
            foreach (var (key, sum) in new[] { (new HistPaniers { DateModif = month }.GroupKey, 11.0), (Rows()[2].GroupKey, 6.0) })
                Assert.Contains($"# {key}       {AppResources.PanierHistPage_SL01} : {sum:c}\n", Ui.Screen);

            // Row 1 is the 4. Its swipe button deletes it from the grid and the database.
            First<Button>(grid.SwipeRow(1)).SendClicked();
            Ui.WaitFor(() => Rows().Length == 2);
            Assert.Equal(new float[] { 7, 6 }, All<HistPaniers>().Select(h => h.TotalPaniers));

            // Selects row 1, now the 6, which Trash then deletes after the confirmation.
            grid.TapRow(1);
            Ui.Answer(true);
            Ui.Tool("Trash.png");
            Ui.WaitFor(() => Rows().Length == 1);
            Assert.Equal(new float[] { 7 }, All<HistPaniers>().Select(h => h.TotalPaniers));

            Ui.Answer(true);
            // delete.png removes every history row after confirming.
            Ui.Tool("delete.png");
            Ui.WaitFor(() => Rows().Length == 0);
            Assert.Empty(All<HistPaniers>());
        }

        [Fact]
        public void EmptyAllCarts_SavesTheHistoryBacksUpAndEmptiesAsTicked_TheTicksAreRemembered()
        {
            Start("Maison", "Bureau");
            Item("Maison", "Lait", "In", 2, 3);
            Item("Maison", "Pomme", "Out", 1, 1);
            Item("Bureau", "Lait", "Out", 1, 3);
            // Ticks Lait's catalogue rows in both lists and Maison's Pomme, with quantity 1.
            foreach (var a in All<ArtPanier>().Where(a => a.Name == "Lait" || a.Name == "Pomme" && a.NomListe == "Maison"))
            {
                a.IsChk = a.QteVisible = true;
                a.QteArt = 1;
                App.Database.SaveArtPanierAsync(a).Wait();
            }
            Ui.Tool("Vider_panier.png");
            string Ticks() => string.Join(" ", new[] { "chkBoxSaveDB", "chkBoxEmptyCart", "chkBoxSaveHistory" }.Select(n => HeadlessPlatform.Find<CheckBox>(n).IsChecked));
            // Default ticks: no backup, no catalogue clearing, history saved.
            Assert.Equal("False False True", Ticks());
            HeadlessPlatform.Find<CheckBox>("chkBoxSaveDB").Tap();
            HeadlessPlatform.Find<CheckBox>("chkBoxEmptyCart").Tap();
            var main = Ui.Main;
            Ui.Answer(true);
            Ui.Click("btnOK");
            // Emptying replaces the main page, so the test waits for a new Ui.Main before checking
            // the lists.
            Ui.WaitFor(() => Ui.Main != main);
            Shown("Maison", "Bureau");
            Assert.Equal("Les paniers ont été vidés.", LastAsked);
            Assert.DoesNotContain("Paniers :", Ui.Screen);
            // History records only the In items: Maison's Lait, 2 × 3 = 6.
            Assert.Equal(new float[] { 6 }, All<HistPaniers>().Select(h => h.TotalPaniers));
            Assert.Equal(new[] { "Bureau Lait Out", "Maison Pomme Out" }, All<Panier>().Select(p => $"{p.NomListe} {p.Name} {p.InOut}").OrderBy(s => s));
            string State(string list, string name) => All<ArtPanier>().Where(a => a.NomListe == list && a.Name == name).Select(a => $"{a.IsChk} {a.QteArt}").Single();
            // Only the emptied item's catalogue row is unticked and zeroed. Rows for items still
            // to buy stay ticked.
            Assert.Equal(("False 0", "True 1", "True 1"), (State("Maison", "Lait"), State("Maison", "Pomme"), State("Bureau", "Lait")));
            var backup = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Backup", App.DatabaseName);
            using (var c = new SQLiteConnection(backup))
                Assert.Equal(1, c.Table<Panier>().Count(p => p.InOut == "In"));
            var p0 = All<Parametre>()[0];
            Assert.Equal((true, true, true), (p0.SaveDB, p0.ClearCart, p0.SaveTotalCart));
            Ui.Tool("Vider_panier.png");
            // The choices are stored in Parametre and preselected on the next opening.
            Assert.Equal("True True True", Ticks());
            Ui.Click("btnCancel");
        }

        [Fact]
        public void FirstUseHintShowsWithNoListAndHelpScreensOn()
        {
            Start();
            const string hint = "Touchez + pour créer une liste.";
            // The hint shows with no list while help screens are on.
            Assert.Contains(hint, Ui.Screen);
            Ui.Answer("Maison");
            Ui.Tool("plus.png");
            Shown("Maison");
            Assert.DoesNotContain(hint, Ui.Screen);
            var p = All<Parametre>()[0];
            p.HelpScreensEnabled = false;
            App.Database.SaveParametreAsync(p).Wait();
            CardMenu("Maison", "Supprimer", true);
            Shown();
            // With help screens off, the hint stays hidden even with no list.
            Assert.DoesNotContain(hint, Ui.Screen);
        }

        [Fact]
        public void OlderDatabaseGetsItsMissingColumnsWhenTheListsPageShows()
        {
            Start("Maison");
            Item("Maison", "Lait", "Out", 1, 2);
            // One column per table, dropped below to imitate an older database.
            var added = new[] { ("ListeAchats", "LogoColWidth"), ("Panier", "ColorChkBox"), ("ArtPanier", "QteVisible"), ("Parametre", "TriAlpha") };
            using (var c = new SQLiteConnection(App.DB_PATH))
                foreach (var (table, column) in added)
                    c.Execute($"ALTER TABLE {table} DROP COLUMN {column}");
            // Leaving and reopening the lists page is what puts the columns back.
            Back("Maison");
            using (var c = new SQLiteConnection(App.DB_PATH))
                foreach (var (table, column) in added)
                    Assert.Contains(column, c.GetTableInfo(table).Select(x => x.Name));
            // The existing item gets the column's default colour, and no "Attention" alert is
            // raised.
            Assert.Equal("#455F60", All<Panier>().Single().ColorChkBox);
            Assert.Empty(HeadlessPlatform.Questions.Where(q => q.Title == "Attention"));
        }
    }
}
