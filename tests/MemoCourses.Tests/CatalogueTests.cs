/*
 * Drives the app's pages headlessly, as a user would, through menus, toolbar items, pickers, check
 * boxes, swipes and popups, then reads the database to confirm what each step stored across
 * articles, per-list rows (ArtPanier), baskets (Panier), categories and their per-list order
 * (Categotri). Each test builds its data with Setup, or with Ui.Start for the units test, and the
 * helpers wait for the expected page type before touching its controls, because the app's handlers
 * finish asynchronously. Before a save, the helpers note how many dialogs
 * HeadlessPlatform.Questions holds, so the wait ends either on a new alert or on the return to the
 * list page. Photos are red PNGs written to the temp folder and handed to the gallery picker
 * through STUB_PICK_PHOTO.
 */
using System;
using System.IO;
using System.Linq;
using Headless;
using MemoCourses.Models;
using MemoCourses.Views;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace MemoCourses.Tests
{
    /// <summary>The catalogue: articles, categories, their order and choice per list, favourites, units.</summary>
    public class CatalogueTests
    {
        /// <summary>
        /// Depth-first search over logical children: returns e itself when it is a T, otherwise the
        /// first match in child order, or null when there is none.
        /// </summary>
        static T Descendant<T>(Element e) where T : class =>
            e as T ?? ((IElementController)e).LogicalChildren.Select(Descendant<T>).FirstOrDefault(x => x != null);

        /// <summary>
        /// Row contexts are matched on their Name property, or on NomCat when the type has no Name
        /// (category rows); First throws when no row has this text.
        /// </summary>
        static Element Row(View list, string text) => HeadlessPlatform.Rows(list).First(r =>
        {
            var c = r.BindingContext;
            return (c.GetType().GetProperty("Name") ?? c.GetType().GetProperty("NomCat")).GetValue(c) as string == text;
        });

        /// <summary>
        /// Taps the first check box inside that row, which toggles it.
        /// </summary>
        static void Tick(string list, string text) => Descendant<CheckBox>(Row(HeadlessPlatform.Find<View>(list), text)).Tap();

        /// <summary>
        /// Ui.Settle runs only after the condition holds, before the test reads or acts on the page
        /// the wait reached.
        /// </summary>
        static void Wait(Func<bool> done) { Ui.WaitFor(done); Ui.Settle(); }

        /// <summary>
        /// Rendered screen text, one trimmed line per entry; list items start with "- " and group
        /// headers with "# ".
        /// </summary>
        static string[] Lines => Ui.Screen.Split('\n').Select(l => l.Trim()).ToArray();

        // The screen is read while async handlers may still be changing it: read until it shows.
        static void Shows(string text) => Ui.WaitFor(() => { try { return Ui.Screen.Contains(text); } catch { return false; } });

        /// <summary>
        /// Compares only item lines and group headers with the expected rows, in order, retrying
        /// until they match; a read that throws mid-change counts as not yet.
        /// </summary>
        static void ListIs(params string[] rows) =>
            Ui.WaitFor(() => { try { return Lines.Where(l => l.StartsWith("- ") || l.StartsWith("# ")).SequenceEqual(rows); } catch { return false; } });

        /// <summary>
        /// The name is queued with Ui.Answer before the plus tool is tapped, so the prompt that
        /// tool raises receives it; the wait checks the database rather than the screen.
        /// </summary>
        static void NewList(string name)
        {
            Ui.Menu("Listes de courses");
            Ui.Answer(name);
            Ui.Tool("plus.png");
            Ui.WaitFor(() => App.Database.GetListeAchatsAsync().Result.Any(l => l.NomListe == name));
        }

        /// <summary>
        /// Used for accepted and refused names alike: the wait ends on a new alert or on the return
        /// to CategoriePage, and the editor stays open after a refusal.
        /// </summary>
        static void NewCategory(string name)
        {
            Ui.Menu("Catégories");
            Ui.Tool("plus.png");
            Ui.WaitFor(() => Ui.Current is CategorieEntry);
            HeadlessPlatform.Find<Entry>("entryNomCat").Text = name;
            int asked = HeadlessPlatform.Questions.Count;
            Ui.Tool("save.png");
            Ui.WaitFor(() => HeadlessPlatform.Questions.Count > asked || Ui.Current is CategoriePage);
        }

        /// <summary>Types into the open article editor and saves; waits for the list or an alert.</summary>
        static void SaveArticle(string name, string cat = null, string note = null, string fav = null, string unit = null)
        {
            // A null argument leaves that field as it is, so a refused save can be retried after
            // changing one field only (Job2 resaves the same form three times).
            if (name != null) HeadlessPlatform.Find<Entry>("name").Text = name;
            if (cat != null) HeadlessPlatform.Find<Picker>("pickerCat").SelectedItem = cat;
            if (unit != null) HeadlessPlatform.Find<Picker>("pickerUnit").SelectedItem = unit;
            if (note != null) HeadlessPlatform.Find<Entry>("note").Text = note;
            if (fav != null) HeadlessPlatform.Find<Picker>("pickerListeAchats").SelectedItem = fav;
            // Counting dialogs beforehand lets the wait end on a validation alert as well as on
            // the return to ArticlePage.
            int asked = HeadlessPlatform.Questions.Count;
            Ui.Tool("save.png");
            Wait(() => HeadlessPlatform.Questions.Count > asked || Ui.Current is ArticlePage);
        }

        /// <summary>
        /// The article editor opens from the Articles menu's plus tool; fav null leaves the article
        /// a favourite of no list.
        /// </summary>
        static void NewArticle(string name, string cat, string note = null, string fav = null)
        {
            Ui.Menu("Articles");
            Ui.Tool("plus.png");
            Ui.WaitFor(() => Ui.Current is ArticleEntry);
            SaveArticle(name, cat, note, fav);
        }

        /// <summary>
        /// The unit editor's text box is found as the page's first Entry, since it is located by
        /// type rather than by name.
        /// </summary>
        static void AddUnit(string name)
        {
            Ui.Menu("Unités de mesure");
            Ui.Tool("plus.png");
            Ui.WaitFor(() => Ui.Current is NewItemPage);
            Descendant<Entry>(Ui.Current).Text = name;
            Ui.Tool("save.png");
            Ui.WaitFor(() => Ui.Current is UnitPage);
        }

        /// <summary>
        /// Edit invokes the row's first left swipe item and waits for the editor; otherwise the
        /// first right item is invoked (Job4 shows it deletes) with no wait.
        /// </summary>
        static void Swipe(string name, bool edit)
        {
            var view = (SwipeView)((ViewCell)Row(HeadlessPlatform.Find<ListView>("ArticleListView"), name)).View;
            ((SwipeItem)(edit ? view.LeftItems : view.RightItems)[0]).OnInvoked();
            if (edit) Ui.WaitFor(() => Ui.Current is ArticleEntry);
        }

        /// <summary>Two lists, two categories (Fruits, Laitages), three articles (Pomme a favourite of Maison).</summary>
        static void Setup()
        {
            // Each test starts the app afresh before building its own data.
            Ui.Start();
            // These filters are static and persist between tests in one process, so they are
            // emptied to keep leftover filtering from hiding rows.
            App.ArticleCatFilter = App.AchatCatFilter = App.AchatFavCatFilter = "";
            App.displaySwipeHelper = true; // the to-buy tab's swipe hint (it loops until tapped) was seen this session
            // Lists are created before the categories and articles, so each new category and
            // article gets a row for both lists, as Job2 and Job6 assert.
            NewList("Maison");
            NewList("Bureau");
            NewCategory("Fruits");
            NewCategory("Laitages");
            NewArticle("Pomme", "Fruits", "bio", "Maison");
            NewArticle("Yaourt", "Laitages", "nature");
            NewArticle("Poire", "Fruits");
        }

        /// <summary>
        /// Pops the detail navigation back to its root, so the lists page shows even when a list or
        /// a subpage was open.
        /// </summary>
        static ListView ListsPage()
        {
            Ui.Menu("Listes de courses");
            Ui.Main.Detail.Navigation.PopToRootAsync(false);
            Ui.WaitFor(() => Ui.Current is ListeAchatsPage);
            return Descendant<ListView>(Ui.Current);
        }

        /// <summary>Opens a list on its to-buy tab.</summary>
        static void OpenList(string name)
        {
            var lists = ListsPage();
            // Selecting the list's row is what opens it.
            lists.SelectedItem = lists.ItemsSource.Cast<ListeAchats>().First(l => l.NomListe == name);
            Wait(() => Ui.Current is Panier_achatsPage);
        }

        /// <summary>
        /// Activates the context action with this StyleId on the row whose ListeAchats has this
        /// NomListe.
        /// </summary>
        static void ListMenu(string list, string id) =>
            ((IMenuItemController)((Cell)HeadlessPlatform.Rows(ListsPage()).First(r => ((ListeAchats)r.BindingContext).NomListe == list)).ContextActions.First(m => m.StyleId == id)).Activate();

        static void PickList(string menu, string list)
        {
            Ui.Menu(menu);
            // The list is selected by its database row, and the selection opens that list's page
            // for the chosen menu.
            Descendant<ListView>(Ui.Current).SelectedItem = App.Database.GetListeAchatsAsync().Result.First(l => l.NomListe == list);
        }

        /// <summary>The list's add-articles page on the given tab (0 favourites, 1 articles).</summary>
        static TabbedPage AddArticles(string list, int tab)
        {
            // The round button on the to-buy page opens ArtPanierPage; Ui.Current is its shown
            // child, so the tabbed page is that child's Parent.
            OpenList(list);
            Descendant<ButtonCircle.FormsPlugin.Abstractions.CircleButton>(Ui.Current).SendClicked();
            Ui.WaitFor(() => Ui.Current.Parent is ArtPanierPage);
            var tabs = (TabbedPage)Ui.Current.Parent;
            tabs.CurrentPage = tabs.Children[tab];
            // Waits on a condition that is already true, so only Settle applies, letting the tab
            // switch finish.
            Wait(() => true);
            return tabs;
        }

        /// <summary>
        /// Each tick is awaited until that article's Panier row exists for the list before the next
        /// tick, and the list is reopened afterwards on its to-buy tab.
        /// </summary>
        static void AddToList(string list, params string[] names)
        {
            AddArticles(list, 1);
            foreach (var n in names)
            {
                Tick("ArtPanierListView", n);
                Wait(() => App.Database.GetPanierAsync().Result.Any(p => p.Name == n && p.NomListe == list));
            }
            OpenList(list);
        }

        /// <summary>
        /// Ordered by list name, so Bureau's row always comes before Maison's in the assertions;
        /// matching is exact, so "Pomme" excludes "Pomme Gala".
        /// </summary>
        static ArtPanier[] Rows(string name) => App.Database.GetArtPanierAsync().Result.Where(a => a.Name == name).OrderBy(a => a.NomListe).ToArray();

        /// <summary>
        /// A solid red PNG with a unique file name, so each picture is a new file.
        /// </summary>
        static string Picture(int width, int height)
        {
            var file = Path.Combine(Path.GetTempPath(), "memocourses-tests", Guid.NewGuid().ToString("N") + ".png");
            using var bmp = new SKBitmap(width, height);
            bmp.Erase(SKColors.Red);
            using var data = bmp.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(file, data.ToArray());
            return file;
        }

        /// <summary>A new article editor with the name typed and a photo picked from the gallery.</summary>
        static void NewEntryWithPhoto(string name, int width, int height)
        {
            Ui.Menu("Articles");
            Ui.Tool("plus.png");
            Ui.WaitFor(() => Ui.Current is ArticleEntry);
            HeadlessPlatform.Find<Entry>("name").Text = name;
            // The gallery picker returns the file named by this variable; clearing it in finally
            // makes later picks return null, as on cancel.
            Environment.SetEnvironmentVariable("STUB_PICK_PHOTO", Picture(width, height));
            try
            {
                // A yes answer is queued before the click, so a dialog the button raises is
                // answered without blocking.
                Ui.Answer(true);
                Ui.Click("Changer l'image");
                // Done once the edited Article has image bytes.
                Ui.WaitFor(() => ((Article)Ui.Current.BindingContext).ImageArt != null);
            }
            finally { Environment.SetEnvironmentVariable("STUB_PICK_PHOTO", null); }
        }

        /// <summary>
        /// Decodes the stored bytes only to read the picture's size.
        /// </summary>
        static (int, int) Size(byte[] image)
        {
            using var b = SKBitmap.Decode(image);
            return (b.Width, b.Height);
        }

        /// <summary>Zoom (the editor's button, or another) opens a popup with the 600x300 photo at 900 wide
        /// (not the square placeholder).</summary>
        static void ZoomShowsThePhoto(Action open = null)
        {
            (open ?? (() => Ui.Click("Zoom")))();
            // Expects exactly one popup; each call pops it at the end, so the count starts from
            // zero again on the next call.
            Wait(() => PopupNavigation.Instance.PopupStack.Count == 1);
            var popup = PopupNavigation.Instance.PopupStack[0];
            Shows($"-- popup {popup.GetType().Name} --\n<image>");
            // The popup's resized bytes are read through reflection from its resizedImageByte
            // field; a 600x300 photo shown 900 wide keeps the 2:1 ratio, giving at most 450 high,
            // and the range accepts down to 440.
            var (width, height) = Size((byte[])popup.GetType().GetField("resizedImageByte").GetValue(popup));
            Assert.Equal(900, width);
            Assert.InRange(height, 440, 450);
            PopupNavigation.Instance.PopAsync();
        }

        [Fact]
        public void Job1_ArticlesPageSortsFiltersAndSearches()
        {
            Setup();
            Ui.Menu("Articles");
            ListIs("- [image] | Poire", "- [image] | Pomme", "- [image] | Yaourt");

            // The sort toggle stores "T" in SortCatArt; leaving for Catégories and coming back
            // shows the grouped list.
            Ui.Tool("Trier par catégorie");
            Wait(() => ((ListView)((Page)Ui.Current).FindByName("ArticleListView")).IsGroupingEnabled);
            Ui.Menu("Catégories");
            Ui.Menu("Articles");
            ListIs("# Fruits", "- [image] | Poire", "- [image] | Pomme", "# Laitages", "- [image] | Yaourt");
            Assert.Equal("T", App.Database.GetParamAsync().Result[0].SortCatArt);

            // The category picker filters to one group.
            HeadlessPlatform.Find<Picker>("pickerCat").SelectedItem = "Laitages";
            ListIs("# Laitages", "- [image] | Yaourt");

            HeadlessPlatform.Find<Picker>("pickerCat").SelectedItem = "Tout";
            // "Tout" clears the category filter; the search "OI" matches Poire but not Pomme or
            // Yaourt, so matching ignores case.
            HeadlessPlatform.Find<SearchBar>("articleSearchBar").Text = "OI";
            ListIs("# Fruits", "- [image] | Poire");
        }

        [Fact]
        public void Job2_CreateArticleRefusesMistakesAndGivesEveryListItsRow()
        {
            Setup();
            OpenList("Maison");
            // A 1000x500 photo is stored at 250x125, as asserted further down.
            NewEntryWithPhoto("Fraise", 1000, 500);
            SaveArticle(null, "Fruits", "gariguette", "Bureau");
            Shows("- [image] | Fraise");
            Ui.Tool("plus.png");
            Ui.WaitFor(() => Ui.Current is ArticleEntry);
            // Three refused saves in a row: the empty form lacks a name, "Pomme" then lacks a
            // category, and adding "Fruits" then hits the existing name, giving the three alerts
            // in that order.
            SaveArticle(null);
            SaveArticle("Pomme");
            SaveArticle(null, "Fruits");

            Assert.Equal(new[] { "Veuillez saisir le nom de l'article.", "Veuillez choisir une catégorie.", "Un article porte déjà ce nom." },
                HeadlessPlatform.Questions.Where(q => q.Title == "Attention").Select(q => q.Message));
            var article = App.Database.GetArticleAsync().Result.Single(a => a.Name == "Fraise");
            Assert.Equal(("Fruits", "pièce", "gariguette"), (article.NomCat, article.UniteMesure, article.Note));
            Assert.Equal((250, 125), Size(article.ImageArt));
            // Unit defaults to pièce; each list gets its own row with Fruits' order 2, and only
            // Bureau, the chosen favourite list, has IsFav true.
            Assert.Equal(new[] { "Bureau Fruits 2 pièce gariguette True", "Maison Fruits 2 pièce gariguette False" },
                Rows("Fraise").Select(a => $"{a.NomListe} {a.NomCat} {a.OrdreCat} {a.UniteMesure} {a.Note} {a.IsFav}"));
        }

        [Fact]
        public void Job3_EditAndRenameCarryToTheListsRows()
        {
            Setup();
            // kg exists before the editor opens, so its unit picker can offer it.
            AddUnit("kg");
            AddToList("Maison", "Pomme");
            Ui.Menu("Articles");
            Swipe("Pomme", true);
            // Unit and note changes carry to both lists' rows.
            SaveArticle(null, unit: "kg", note: "locale");
            Assert.Equal(new[] { "Bureau Pomme kg locale", "Maison Pomme kg locale" }, Rows("Pomme").Select(a => $"{a.NomListe} {a.Name} {a.UniteMesure} {a.Note}"));

            Swipe("Pomme", true);
            // Renaming also moves the rows: none stay under the old name, and the category change
            // brings Laitages' order 3 to both rows and the basket entry.
            SaveArticle("Pomme Gala", "Laitages", "sucrée");
            Shows("- [image] | Pomme Gala");
            Assert.Empty(Rows("Pomme"));
            Assert.Equal(new[] { "Bureau Laitages 3 kg sucrée", "Maison Laitages 3 kg sucrée" }, Rows("Pomme Gala").Select(a => $"{a.NomListe} {a.NomCat} {a.OrdreCat} {a.UniteMesure} {a.Note}"));
            var item = App.Database.GetPanierAsync().Result.Single();
            Assert.Equal("Pomme Gala Laitages 3 kg sucrée", $"{item.Name} {item.NomCat} {item.OrdreCat} {item.UniteMesure} {item.Note}");
        }

        [Fact]
        public void Job4_DeleteArticleBySwipeOrToolbarRemovesItsRows()
        {
            Setup();
            AddToList("Maison", "Pomme", "Poire");
            Ui.Menu("Articles");
            // Deleting by swipe needs no editor; the wait confirms the per-list rows are gone too.
            Swipe("Pomme", false);
            Wait(() => Rows("Pomme").Length == 0);
            Swipe("Poire", true);
            // The editor's delete tool removes the article and returns to ArticlePage.
            Ui.Tool("delete.png");
            Wait(() => Ui.Current is ArticlePage);

            ListIs("- [image] | Yaourt");
            Assert.Equal("Yaourt", App.Database.GetArticleAsync().Result.Single().Name);
            Assert.All(App.Database.GetArtPanierAsync().Result, a => Assert.Equal("Yaourt", a.Name));
            // Both deleted articles were in Maison's basket, so it ends empty.
            Assert.Empty(App.Database.GetPanierAsync().Result);
        }

        [Fact]
        public void Job5_ZoomShowsThePhotoAndLeavesTheArticleOfTheSameNameAlone()
        {
            Setup();
            NewEntryWithPhoto("Pomme", 600, 300);
            // The photo shows before any save, while the name still matches an existing article.
            ZoomShowsThePhoto();

            // The duplicate name is refused; the same form is then saved under a new name.
            SaveArticle(null, "Fruits");
            Assert.Contains("Un article porte déjà ce nom.", HeadlessPlatform.Questions.Select(q => q.Message));
            HeadlessPlatform.Find<Entry>("name").Text = "Pomme verte";
            ZoomShowsThePhoto();
            SaveArticle(null);
            Assert.Equal(new[] { "Poire", "Pomme", "Pomme verte", "Yaourt" }, App.Database.GetArticleAsync().Result.Select(a => a.Name).OrderBy(n => n));
            // The earlier Pomme keeps its two per-list rows.
            Assert.Equal(2, Rows("Pomme").Length);

            // The saved photo shows from the list row's image button and from the reopened editor
            // as well.
            ZoomShowsThePhoto(() => Descendant<ImageButton>(Row(HeadlessPlatform.Find<ListView>("ArticleListView"), "Pomme verte")).SendClicked());
            Swipe("Pomme verte", true);
            ZoomShowsThePhoto();
        }

        [Fact]
        public void Job6_CategoriesCreateRenameAndDelete()
        {
            Setup();
            AddToList("Maison", "Yaourt", "Pomme");
            // "Tout" is reserved and "Fruits" exists already: two Attention alerts before
            // "Boissons" is accepted.
            NewCategory("Tout");
            HeadlessPlatform.Find<Entry>("entryNomCat").Text = "Fruits";
            Ui.Tool("save.png");
            Ui.WaitFor(() => HeadlessPlatform.Questions.Count(q => q.Title == "Attention") == 2);
            HeadlessPlatform.Find<Entry>("entryNomCat").Text = "Boissons";
            Ui.Tool("save.png");
            Wait(() => Ui.Current is CategoriePage);
            Assert.Equal(new[] { "Les noms « Tout », « All » et « Tutto » sont réservés.", "Cette catégorie existe déjà." }, HeadlessPlatform.Questions.Where(q => q.Title == "Attention").Select(q => q.Message));
            // A new category gets a Categotri row for each list.
            Assert.Equal(new[] { "Bureau", "Maison" }, App.Database.GetCategotriAsync().Result.Where(c => c.NomCat == "Boissons").Select(c => c.NomListe).OrderBy(n => n));

            var cats = HeadlessPlatform.Find<ListView>("CategorieListView");
            cats.SelectedItem = cats.ItemsSource.Cast<Categorie>().Single(c => c.NomCat == "Laitages");
            Ui.WaitFor(() => Ui.Current is CategorieEntry);
            HeadlessPlatform.Find<Entry>("entryNomCat").Text = "Crèmerie";
            Ui.Tool("save.png");
            Wait(() => Ui.Current is CategoriePage);
            ListIs("- Boissons", "- Crèmerie", "- Fruits");
            // The rename carries to the article, its per-list rows, the basket entry and both
            // Categotri rows.
            Assert.Equal("Crèmerie", App.Database.GetArticleAsync().Result.Single(a => a.Name == "Yaourt").NomCat);
            Assert.All(Rows("Yaourt"), a => Assert.Equal("Crèmerie", a.NomCat));
            Assert.Equal("Crèmerie", App.Database.GetPanierAsync().Result.Single(p => p.Name == "Yaourt").NomCat);
            Assert.Equal(2, App.Database.GetCategotriAsync().Result.Count(c => c.NomCat == "Crèmerie"));

            cats = HeadlessPlatform.Find<ListView>("CategorieListView");
            cats.SelectedItem = cats.ItemsSource.Cast<Categorie>().Single(c => c.NomCat == "Fruits");
            Ui.WaitFor(() => Ui.Current is CategorieEntry);
            // Answering no to the delete question keeps all three categories.
            Ui.Answer(false);
            Ui.Tool("delete.png");
            Ui.WaitFor(() => HeadlessPlatform.Questions.Last().Answer == "Non");
            Assert.Equal(3, App.Database.GetCategorieAsync().Result.Count);
            Ui.Answer(true);
            Ui.Tool("delete.png");
            Wait(() => Ui.Current is CategoriePage);
            ListIs("- Boissons", "- Crèmerie");
            // Deleting Fruits also removes Pomme and Poire, their per-list rows, the basket entry
            // for Pomme, and Fruits' Categotri rows.
            Assert.Equal("Yaourt", App.Database.GetArticleAsync().Result.Single().Name);
            Assert.All(App.Database.GetArtPanierAsync().Result, a => Assert.Equal("Yaourt", a.Name));
            Assert.Equal("Yaourt", App.Database.GetPanierAsync().Result.Single().Name);
            Assert.DoesNotContain(App.Database.GetCategotriAsync().Result, c => c.NomCat == "Fruits");
        }

        [Fact]
        public void Job7_SortCategoriesOfAListAndTheToBuyTabFollows()
        {
            Setup();
            AddToList("Maison", "Yaourt", "Poire");
            Shows("# Fruits\n- [image] | Poire | 1 | pièce | [ ]\n# Laitages");
            // The list's context menu opens the sorting page titled with that list's name; the Tri
            // des catégories menu reaches the same page.
            ListMenu("Maison", "menuItemTriCat");
            Ui.WaitFor(() => Ui.Current is CategorieTriListPage && Ui.Current.Title == "Maison");

            PickList("Tri des catégories", "Maison");
            Wait(() => Ui.Current is CategorieTriListPage);
            ListIs("- Fruits | <DragIndicator.png>", "- Laitages | <DragIndicator.png>");
            // Dragging item 1 to position 0 puts Laitages above Fruits for Maison only; after the
            // save Maison has Laitages 1 and Fruits 2, while Bureau keeps 2 and 3.
            Descendant<Syncfusion.ListView.XForms.SfListView>(Ui.Current).Drag(1, 0);
            Ui.Tool("save.png");
            Ui.WaitFor(() => Ui.Current is CategorieTriPage);

            Assert.Equal(new[] { "Bureau Fruits 2", "Bureau Laitages 3", "Maison Fruits 2", "Maison Laitages 1" },
                App.Database.GetCategotriAsync().Result.Select(c => $"{c.NomListe} {c.NomCat} {c.OrdreCat}").OrderBy(s => s));
            OpenList("Maison");
            // The to-buy tab now groups Laitages before Fruits.
            Shows("# Laitages\n- [image] | Yaourt | 1 | pièce |  -  | nature | [ ]\n# Fruits\n- [image] | Poire");
        }

        [Fact]
        public void Job8_AnInactiveCategoryIsNotOfferedWhenAddingArticles()
        {
            Setup();
            PickList("Choix des catégories", "Maison");
            Ui.WaitFor(() => Ui.Current is CategorieChoixListPage);
            // Unticking Laitages for Maison turns Yaourt's Maison row inactive and leaves Bureau's
            // active.
            Tick("CategorieListView", "Laitages");
            Wait(() => !App.Database.GetCategotriAsync().Result.Single(c => c.NomListe == "Maison" && c.NomCat == "Laitages").IsActive);
            ListIs("- Fruits | [x]", "- Laitages | [ ]");
            Assert.Equal(new[] { true, false }, Rows("Yaourt").Select(a => a.IsActive));

            AddArticles("Maison", 1);
            // The articles tab no longer offers the Laitages group.
            ListIs("# Fruits", "- [image] | Poire | [ ]", "- [image] | Pomme | [ ]");

            Ui.Tool("Choix des catégories");
            Ui.WaitFor(() => Ui.Current is CategorieChoixListPage);
            // Ticking it again from the tab's toolbar restores it once the page is popped back.
            Tick("CategorieListView", "Laitages");
            Wait(() => Rows("Yaourt").All(a => a.IsActive));
            Ui.Current.Navigation.PopAsync();
            Wait(() => Ui.Current is ArtPanierArticlePage);
            Shows("# Laitages\n- [image] | Yaourt | [ ]");
        }

        [Fact]
        public void Job9_FavouritesOfAListAndTheFavouritesTabFollows()
        {
            Setup();
            PickList("Favoris", "Maison");
            Ui.WaitFor(() => Ui.Current is FavoriListPage);
            // Pomme starts ticked as Maison's favourite from Setup.
            ListIs("# Fruits", "- Poire | [ ]", "- Pomme | [x]", "# Laitages", "- Yaourt | [ ]");
            ListMenu("Maison", "menuItemFavoris");
            Ui.WaitFor(() => Ui.Current is FavoriListPage);
            // Each tick toggles: Poire and Yaourt become favourites, Pomme stops being one, and
            // Rows("Pomme")[1] is Maison's row.
            Tick("FavoriListView", "Poire");
            Tick("FavoriListView", "Yaourt");
            Tick("FavoriListView", "Pomme");
            Wait(() => !Rows("Pomme")[1].IsFav);
            Assert.Equal(new[] { "Bureau False", "Maison True" }, Rows("Poire").Select(a => $"{a.NomListe} {a.IsFav}"));

            AddArticles("Maison", 0);
            ListIs("# Fruits", "- [image] | Poire | [ ]", "# Laitages", "- [image] | Yaourt | [ ]");
            // Sorting by name stores "F" in SortCatFav and drops the group headers.
            Ui.Tool("Trier par nom");
            Wait(() => App.Database.GetParamAsync().Result[0].SortCatFav == "F");
            ListIs("- [image] | Poire | [ ]", "- [image] | Yaourt | [ ]");

            Ui.Tool("Modifier les favoris");
            Ui.WaitFor(() => Ui.Current is FavoriListPage);
            // Unticking Yaourt leaves Poire as the only favourite.
            Tick("FavoriListView", "Yaourt");
            Ui.Current.Navigation.PopAsync();
            AddArticles("Maison", 0);
            ListIs("- [image] | Poire | [ ]");
        }

        [Fact]
        public void Job10_AUnitAddedOnTheUnitsPageIsKeptAndChosenForAnArticle()
        {
            // No Setup here: only one category, so the unit picker is checked against units added
            // in this test.
            Ui.Start();
            NewCategory("Fruits");
            AddUnit("botte");
            // Restarting on the same data folder shows that the unit was stored.
            Ui.Start(sameFolder: true);
            Ui.Menu("Unités de mesure");
            ListIs("- botte");
            Ui.Menu("Articles");
            Ui.Tool("plus.png");
            Ui.WaitFor(() => Ui.Current is ArticleEntry);
            Assert.Equal(new[] { "botte" }, HeadlessPlatform.Find<Picker>("pickerUnit").ItemsSource.Cast<string>());
            SaveArticle("Radis", "Fruits", unit: "botte");
            Assert.Equal("botte", App.Database.GetArticleAsync().Result.Single(a => a.Name == "Radis").UniteMesure);
        }
    }
}
