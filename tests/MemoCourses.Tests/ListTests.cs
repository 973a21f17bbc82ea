/*
 * Drives one shopping list's screens headlessly under xUnit. Each test starts with Open, which
 * calls Ui.Start, seeds the catalogue and lists, and opens "Maison". The test then taps, swipes
 * and clicks toolbar items through helpers that look controls up in the logical tree. Every UI
 * step is followed by Until, because pages refresh asynchronously. Assertions check both the
 * rendered text in Ui.Screen and rows read back through App.Database, so they see what was saved
 * as well as what was drawn.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ButtonCircle.FormsPlugin.Abstractions;
using Headless;
using MemoCourses.Models;
using MemoCourses.Views;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xunit;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace MemoCourses.Tests
{
    /// <summary>One list: its to-buy and cart tabs, adding articles, editing items.</summary>
    public class ListTests
    {
        /// <summary>Runs the handlers until the condition holds, then until they are idle.</summary>
        static void Until(Func<bool> done)
        {
            // Try turns exceptions into false, so a condition that touches a control or row not
            // built yet keeps waiting instead of failing. Settle then lets the handlers started by
            // the same change finish before the next step.
            Ui.WaitFor(() => Try(done));
            Ui.Settle();
        }
        /// <summary>
        /// Any exception counts as "not yet", so a condition that always throws looks the same as
        /// one that is never true.
        /// </summary>
        static bool Try(Func<bool> done) { try { return done(); } catch (Exception) { return false; } }
        /// <summary>
        /// Polls IsCompleted through Until instead of calling Wait, so the task is awaited together
        /// with the handler runs that Until performs.
        /// </summary>
        static void Do(Task task) => Until(() => task.IsCompleted);
        /// <summary>
        /// Plain substring match on the whole screen text: See("Pommes") also matches "Pommes"
        /// inside a longer row, and Gone needs the text absent everywhere.
        /// </summary>
        static void See(string text) => Until(() => Ui.Screen.Contains(text));
        static void Gone(string text) => Until(() => !Ui.Screen.Contains(text));

        /// <summary>
        /// Depth-first, pre-order walk that yields the element itself before its logical children.
        /// It is lazy, so First() stops at the first match. An element that is not an
        /// IElementController makes the cast throw.
        /// </summary>
        static IEnumerable<T> All<T>(Element e) where T : Element
        {
            if (e is T t) yield return t;
            foreach (var c in ((IElementController)e).LogicalChildren)
                foreach (var x in All<T>(c)) yield return x;
        }

        /// <summary>
        /// Returns the first row of the current page's first ListView whose binding context has a
        /// Name property equal to name. The property is read by reflection, so rows bound to
        /// different model types all work. A context without Name throws inside the condition, and
        /// Try turns that into a retry.
        /// </summary>
        static Element Row(string name)
        {
            Element row = null;
            // The row is assigned inside the lambda, so the value that made the condition true is
            // the one returned.
            Until(() => (row = HeadlessPlatform.Rows(All<ListView>(Ui.Current).First())
                .FirstOrDefault(r => r.BindingContext?.GetType().GetProperty("Name").GetValue(r.BindingContext) as string == name)) != null);
            return row;
        }

        /// <summary>
        /// Row is looked up again on each call, so a row rebuilt by a refresh is found anew.
        /// </summary>
        static void Tick(string name) => All<CheckBox>(Row(name)).First().Tap();
        /// <summary>
        /// Looks the row up twice and searches left items before right items. It invokes the first
        /// item whose Text matches, and First throws when none does.
        /// </summary>
        static void Swipe(string name, string text) =>
            All<SwipeView>(Row(name)).First().LeftItems.Concat(All<SwipeView>(Row(name)).First().RightItems).Cast<SwipeItem>().First(i => i.Text == text).OnInvoked();
        /// <summary>
        /// Hidden buttons with the same icon are skipped, so toggling pairs such as md-lock and
        /// md-lock-open resolve to the one on screen.
        /// </summary>
        static void Round(string icon) => All<CircleButton>(Ui.Current).First(b => b.Icon == icon && b.IsVisible).SendClicked();
        /// <summary>
        /// Blocks on the database task with .Result. The default list "Maison" is the one Open
        /// always opens.
        /// </summary>
        static List<Panier> Paniers(string liste = "Maison") => App.Database.GetPanierAsync().Result.Where(p => p.NomListe == liste).ToList();
        /// <summary>
        /// Null when the item is not on the list, which the tests use to wait for removals. Throws
        /// if the list holds two rows with that name.
        /// </summary>
        static Panier Item(string name, string liste = "Maison") => Paniers(liste).SingleOrDefault(p => p.Name == name);
        /// <summary>
        /// Single throws unless exactly one catalogue row exists for that article in that list.
        /// </summary>
        static ArtPanier Art(string name, string liste = "Maison") => App.Database.GetArtPanierAsync().Result.Single(a => a.Name == name && a.NomListe == liste);
        /// <summary>
        /// Re-read on every access, so each use sees the values saved last.
        /// </summary>
        static Parametre Settings => App.Database.GetParamAsync().Result[0];
        /// <summary>
        /// Only valid once Open has reached a list, when the detail stack's current page is the
        /// two-tab PanierPage.
        /// </summary>
        static PanierPage Tabs => (PanierPage)((NavigationPage)Ui.Main.Detail).CurrentPage;

        /// <summary>Categories Fruits then Boissons and their articles, saved as CategorieEntry and
        /// ArticleEntry save them before any list; the lists made on the lists screen (+ and a
        /// name), which gives each its Categotri and ArtPanier rows; the first list opened.</summary>
        static void Open(Action<Parametre> settings = null, params string[] lists)
        {
            Ui.Start();
            // HideSwipeHelper is forced on before the callback runs, so a test can switch it back
            // off, as the swipe-help test does.
            var param = Settings;
            param.HideSwipeHelper = true;
            settings?.Invoke(param);
            App.Database.SaveParametreAsync(param).Wait();
            foreach (var c in new[] { "Fruits", "Boissons" })
                App.Database.SaveCategorieAsync(new Categorie { NomCat = c }).Wait();
            // Eau goes to Boissons with "pièce". Pommes and Poires go to Fruits with "kg". Picture
            // gives Poires no image.
            foreach (var a in new[] { "Pommes", "Poires", "Eau" })
                App.Database.SaveArticleAsync(new Article { Name = a, NomCat = a == "Eau" ? "Boissons" : "Fruits", UniteMesure = a == "Eau" ? "pièce" : "kg", ImageArt = Picture(a) }).Wait();
            foreach (var l in lists.Length == 0 ? new[] { "Maison" } : lists)
            {
                // The name is queued before the + tool asks for it. See(l) then waits for the card
                // before the next list is made.
                Ui.Answer(l);
                Ui.Tool("plus.png");
                See(l);
            }
            var lv = All<ListView>(Ui.Current).First();
            // Maison is opened even when other lists are passed, so every call must include
            // "Maison" or First throws.
            lv.SelectedItem = lv.ItemsSource.Cast<ListeAchats>().First(x => x.NomListe == "Maison");
            Until(() => Ui.Current is Panier_achatsPage);
        }

        static byte[] Picture(string article)
        {
            // Null keeps Poires pictureless: its rows show "[]", and its popup reads as White.
            if (article == "Poires") return null;
            using var bitmap = new SKBitmap(40, 40);
            // Blue for Eau and red for the others, so Popup can tell whose picture it got from a
            // single pixel.
            bitmap.Erase(article == "Eau" ? SKColors.Blue : SKColors.Red);
            return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }

        /// <summary>Ticks the articles on the all-articles tab (+ button) and comes back.</summary>
        static void Add(params string[] names)
        {
            Round("add");
            // The add button can land on either the favourites or the all-articles page, so both
            // count as arrived.
            Until(() => Ui.Current is ArtPanierArticlePage || Ui.Current is ArtPanierFavoriPage);
            var tabs = (ArtPanierPage)Ui.Current.Parent;
            // Children[1] is the all-articles tab, where every catalogue article can be ticked.
            tabs.CurrentPage = tabs.Children[1];
            // Each tick waits for its "name | 1 | [x]" row before the next, so ticks don't
            // overlap.
            foreach (var n in names) { Tick(n); See(n + " | 1 | [x]"); }
            Do(tabs.Navigation.PopAsync());
            // ">=" lets rows already on the list count, so Add also works on a list that has
            // items.
            Until(() => Ui.Current is Panier_achatsPage && HeadlessPlatform.Rows(All<ListView>(Ui.Current).First()).Count >= names.Length);
        }

        /// <summary>Stores a quantity, price and note on the list row as PanierEntry saves them.</summary>
        static void Price(string name, float qte, float prix, string note = null)
        {
            // Writes the row directly, bypassing the editor. For example, 2 × 1.5 gives TotalArt
            // 3, and a price of 0 leaves the total hidden. The screen is not refreshed, so tests
            // call Show afterwards.
            var p = Item(name);
            p.QteArt = qte; p.Prix = prix; p.TotalArt = qte * prix; p.TotalVisible = prix != 0; p.Note = note;
            App.Database.SavePanierAsync(p).Wait();
        }

        static void Show(int tab)
        {
            // Switching to the other tab first makes the wanted tab become current anew even when
            // it already was. tab must be 0 or 1.
            Tabs.CurrentPage = Tabs.Children[1 - tab];
            Tabs.CurrentPage = Tabs.Children[tab];
            Until(() => Ui.Current == Tabs.Children[tab]);
        }

        [Fact]
        public void AddingArticlesFromTheFavouritesAndAllArticlesTabsPutsThemOnTheList()
        {
            Open();
            Round("add");
            Until(() => Ui.Current is ArtPanierArticlePage);
            // Grouped in the order the categories were saved, Fruits then Boissons, with "[]"
            // marking the pictureless Poires.
            See("# Fruits\n- [] | Poires | [ ]\n- [image] | Pommes | [ ]\n# Boissons\n- [image] | Eau | [ ]");
            Assert.Equal(SKColors.Blue, Popup("Eau"));
            Tick("Pommes");
            See("Pommes | 1 | [x]");
            Tick("Eau");
            See("Eau | 1 | [x]");
            // Ticked articles become list items with quantity 1 and InOut "Out". Sorting the
            // strings makes the check independent of storage order.
            Assert.Equal(new[] { "Eau 1 Out", "Pommes 1 Out" }, Paniers().Select(p => $"{p.Name} {p.QteArt} {p.InOut}").OrderBy(s => s));
            // Unticking removes the item and sets the catalogue quantity back to 0.
            Tick("Eau");
            Until(() => Item("Eau") == null);
            Assert.Equal(0, Art("Eau").QteArt);

            // The lowercase "po" still matches "Poires" and "Pommes" but not "Eau", so the filter
            // ignores case.
            All<SearchBar>(Ui.Current).First().Text = "po";
            See("# Fruits\n- [] | Poires | [ ]\n- [image] | Pommes | 1 | [x]");
            Assert.DoesNotContain("Eau", Ui.Screen);
            // An item edited during a search comes back as the search, in a plain list.
            Swipe("Pommes", "Edit");
            Until(() => Ui.Current is PanierEntry);
            Ui.Tool("save.png");
            See("Picker Tout: \n- [image] | Pommes | 1 | [x]");
            Assert.Contains("SearchBar: Pommes", Ui.Screen);
            All<SearchBar>(Ui.Current).First().Text = "";
            All<Picker>(Ui.Current).First().SelectedItem = "Boissons";
            Assert.DoesNotContain("Pommes", Ui.Screen);
            All<Picker>(Ui.Current).First().SelectedItem = "Tout";
            // Sorting by name drops the category headers and gives Eau, Poires, Pommes; the choice
            // is stored in SortCat.
            Ui.Tool("Trier par nom");
            See("- [image] | Eau | [ ]\n- [] | Poires | [ ]\n- [image] | Pommes | 1 | [x]");
            Assert.Equal("F", Settings.SortCat);

            // No favourite yet: the hint; one made with "Modifier les favoris" replaces it.
            var tabs = (ArtPanierPage)Ui.Current.Parent;
            // Children[0] is the favourites tab, which shows its hint while no article of this
            // list is a favourite.
            tabs.CurrentPage = tabs.Children[0];
            See("Aucun favori dans cette liste.");
            Ui.Tool("Modifier les favoris");
            Until(() => Ui.Current is FavoriListPage);
            Tick("Poires");
            // Ticking on the favourites editor sets IsFav on the catalogue row, which the
            // favourites tab then lists.
            Until(() => Art("Poires").IsFav);
            Do(Ui.Current.Navigation.PopAsync());
            See("# Fruits\n- [] | Poires | [ ]");
            Assert.DoesNotContain("Aucun favori", Ui.Screen);
            Assert.Contains("SearchBar", Ui.Screen);
            Tick("Poires");
            See("Poires | 1 | [x]");
            Assert.Equal("Out", Item("Poires").InOut);

            // A new visit opens on the favourites and keeps the alphabetical order.
            Do(tabs.Navigation.PopAsync());
            Round("add");
            Until(() => Ui.Current is ArtPanierFavoriPage);
            tabs = (ArtPanierPage)Ui.Current.Parent;
            tabs.CurrentPage = tabs.Children[1];
            // The name sort chosen earlier is stored, so this visit shows a flat alphabetical list
            // again.
            See("- [image] | Eau | [ ]\n- [] | Poires | 1 | [x]\n- [image] | Pommes | 1 | [x]");

            // Opened on a category chosen on the favourites, the sort by category shows every article.
            Do(tabs.Navigation.PopAsync());
            Round("add");
            Until(() => Ui.Current is ArtPanierFavoriPage);
            All<Picker>(Ui.Current).First().SelectedItem = "Boissons";
            tabs = (ArtPanierPage)Ui.Current.Parent;
            tabs.CurrentPage = tabs.Children[1];
            See("Picker Boissons");
            Ui.Tool("Trier par catégorie");
            See("# Fruits\n- [] | Poires | 1 | [x]\n- [image] | Pommes | 1 | [x]\n# Boissons\n- [image] | Eau | [ ]");

            // Its + opens the editor on a new article, which has nothing to delete.
            Ui.Tool("plus.png");
            Until(() => Ui.Current is ArticleEntry);
            Assert.DoesNotContain(Ui.Current.ToolbarItems, t => (t.IconImageSource as FileImageSource)?.File == "delete.png");
        }

        [Fact]
        public void ToBuyTabGroupsItemsInTheListsCategoryOrderWithQuantitiesNotesPricesAndTotal()
        {
            // Added out of order, but the screen groups by category order and sorts names within
            // each group.
            Open();
            Add("Eau", "Pommes", "Poires");
            Price("Pommes", 2, 1.5f, "bio");
            Price("Eau", 6, 0.5f);
            Show(0);
            // Poires has no price, so its row ends without a total field, while Pommes shows its
            // note "bio".
            See("# Fruits\n- [] | Poires | 1 | kg | [ ]\n- [image] | Pommes | 2 | kg |  -  | bio | SfNumericTextBox: ");
            See("# Boissons\n- [image] | Eau | 6 | pièce | SfNumericTextBox: ");
            // 2 × 1.5 + 6 × 0.5 = 6. The :N format uses the current culture, so the expected text
            // matches whatever separator the app prints.
            See($"Total :\n{6f:N}\n €");
        }

        [Fact]
        public void TickingAnItemMovesItToTheCartTabWithTheTotals()
        {
            Open();
            Add("Pommes", "Eau");
            Price("Pommes", 2, 1.5f);
            Price("Eau", 1, 2);
            Show(0);
            // Both items are to buy: 2 × 1.5 + 1 × 2 = 5.
            See($"Total :\n{5f:N}");
            Tick("Pommes");
            Gone("Pommes");
            // Pommes moves to the cart, so the to-buy total drops to Eau's 2 and the cart shows
            // Pommes' 3.
            See($"Total :\n{2f:N}");
            Assert.True(Item("Pommes").InOut == "In" && Item("Pommes").IsChk);
            // The list row is checked and In, but the catalogue row's tick is cleared.
            Assert.False(Art("Pommes").IsChk);
            Show(1);
            See("# Fruits\n- [image] | Pommes | 2 | kg | SfNumericTextBox: ");
            See($"[x]\nTotal :\n{3f:N}");
            Assert.DoesNotContain("Eau", Ui.Screen);

            // A cart row whose article is no longer in the catalogue still shows, with no picture.
            App.Database.DeleteArticleAsync(App.Database.GetArticleAsync().Result.Single(a => a.Name == "Pommes")).Wait();
            Show(1);
            See("# Fruits\n- [] | Pommes | 2 | kg");
        }

        [Fact]
        public void CartTabSendsItemsBackDeletesThemEmptiesAndTotals()
        {
            // EmptyCartConfirm is on so that "Vider le panier" asks before emptying.
            Open(p => p.EmptyCartConfirm = true);
            Add("Pommes", "Poires", "Eau");
            Price("Pommes", 2, 1.5f);
            Price("Eau", 1, 2);
            Show(0);
            Ui.Tool("Tout mettre dans le panier");
            Until(() => Paniers().All(p => p.InOut == "In"));
            Show(1);
            // All three items are in the cart: 3 + 2 + 0 for the unpriced Poires.
            See($"Total :\n{5f:N}");

            Tick("Pommes");
            Gone("Pommes");
            See($"Total :\n{2f:N}");
            Assert.Equal("Out", Item("Pommes").InOut);
            // Ticking in the cart sends the item back to buy. Its catalogue row is ticked again
            // and keeps the quantity 2.
            Assert.True(Art("Pommes").IsChk && Art("Pommes").QteArt == 2);

            Swipe("Eau", "Supprimer");
            Gone("Eau");
            // Deleting from the cart removes the item and unticks its catalogue row.
            Assert.Null(Item("Eau"));
            Assert.False(Art("Eau").IsChk);

            Ui.Tool("Tout remettre dans la liste");
            // Pommes is already back and Eau is gone, so Poires is the one left to send back.
            Until(() => Item("Poires").InOut == "Out");
            See("Le panier est vide.");
            Show(0);
            See("Pommes");
            See("Poires");

            Ui.Tool("Tout mettre dans le panier");
            Until(() => Paniers().All(p => p.InOut == "In"));
            Show(1);
            // The "no" is queued before the click, so the confirmation is refused and both items
            // (Pommes, Poires) stay.
            Ui.Answer(false);
            Ui.Tool("Vider le panier");
            Until(() => HeadlessPlatform.Questions.Any(q => q.Message == "Voulez-vous vider le panier ?"));
            Assert.Equal(2, Paniers().Count);
            Ui.Answer(true);
            Ui.Tool("Vider le panier");
            Until(() => Paniers().Count == 0);
            See("La liste et le panier sont vides.");
            Assert.DoesNotContain("Total", Ui.Screen);
        }

        [Fact]
        public void EditingAnItemSavesItToTheListAndANewPriceToTheHistory()
        {
            Open();
            // Units are stored so the editor's picker can offer "L".
            foreach (var u in new[] { "kg", "L", "pièce" })
                App.Database.SaveUnitAsync(new Unit { UniteMesure = u }).Wait();
            Add("Pommes");
            Swipe("Pommes", "Modifier");
            Until(() => Ui.Current is PanierEntry);
            See("Quantité\nEntry: 1\nUnité de mesure\nPicker : kg");
            // The editor's entries in order: quantity, price, note. The text "1,5" is checked
            // below as the price 1.5.
            var entries = All<Entry>(Ui.Current).ToList();
            entries[0].Text = "3";
            entries[1].Text = "1,5";
            entries[2].Text = "bio";
            All<Picker>(Ui.Current).First().SelectedItem = "L";
            All<Switch>(Ui.Current).First().IsToggled = true;
            Ui.Tool("save.png");
            See("Pommes | 3 | L |  -  | bio | SfNumericTextBox: ");
            var p = Item("Pommes");
            // TotalArt is 3 × 1.5 = 4.5.
            Assert.Equal((3f, 1.5f, 4.5f, "L", "bio", true), (p.QteArt, p.Prix, p.TotalArt, p.UniteMesure, p.Note, p.TotalVisible));
            var a = Art("Pommes");
            // The edit is copied onto the catalogue row as well.
            Assert.Equal((3f, 1.5f, "L", "bio", true), (a.QteArt, a.Prix, a.UniteMesure, a.Note, a.IsFav));
            See($"Total :\n{4.5f:N}");

            // Saved again at the same price: no second history row.
            Swipe("Pommes", "Modifier");
            Until(() => Ui.Current is PanierEntry);
            Ui.Tool("save.png");
            Until(() => Ui.Current is Panier_achatsPage);
            // One history row means the first save recorded the price and the unchanged second
            // save did not.
            var hist = Assert.Single(App.Database.GetHistPrixAsync().Result);
            Assert.Equal(("Maison", "Pommes", 1.5f), (hist.NomListe, hist.Name, hist.Prix));
        }

        [Fact]
        public void DeletingAnItemClearsItAndItsCatalogueQuantity()
        {
            Open();
            Add("Pommes", "Eau");
            // Priced so the total after deleting Pommes is Eau's 1 × 2 = 2.
            Price("Pommes", 2, 1.5f);
            Price("Eau", 1, 2);
            Show(0);
            Swipe("Pommes", "Supprimer");
            Gone("Pommes");
            See($"Total :\n{2f:N}");
            Assert.Null(Item("Pommes"));
            // Deleting clears the catalogue quantity, tick and quantity visibility as well as the
            // list row.
            Assert.True(Art("Pommes").QteArt == 0 && !Art("Pommes").IsChk && !Art("Pommes").QteVisible);
            Swipe("Eau", "Supprimer");
            // With the last item gone, the empty-list message replaces the total.
            See("La liste est vide.");
            Assert.DoesNotContain("Total", Ui.Screen);
            Assert.Empty(Paniers());
        }

        [Fact]
        public void MovingAnItemToAnotherListAsksWhenItIsThereOrAFavouriteThere()
        {
            Open(null, "Maison", "Bureau");
            Add("Pommes", "Poires", "Eau");
            // In Bureau: Poires to buy, Pommes in the cart, Eau a favourite with its details.
            App.Database.SavePanierAsync(new Panier { NomListe = "Bureau", Name = "Poires", NomCat = "Fruits", OrdreCat = 1, QteArt = 1, InOut = "Out" }).Wait();
            App.Database.SavePanierAsync(new Panier { NomListe = "Bureau", Name = "Pommes", NomCat = "Fruits", OrdreCat = 1, QteArt = 3, InOut = "In", IsChk = true }).Wait();
            var fav = Art("Eau", "Bureau");
            fav.IsFav = true; fav.Prix = 0.8f; fav.Note = "Evian";
            App.Database.SaveArtPanierAsync(fav).Wait();

            // Each move first asks for a target list; the answer is queued before the swipe.
            Ui.Answer("Bureau");
            Swipe("Poires", "Déplacer");
            Until(() => HeadlessPlatform.Questions.Any(q => q.Message == "Cet article est déjà à acheter dans la liste Bureau"));
            // Poires is already to buy in Bureau: the move is refused with a question and Poires
            // stays to buy here.
            Assert.Equal("Out", Item("Poires").InOut);

            Ui.Answer("Bureau");
            Swipe("Pommes", "Déplacer");
            See("-- popup PopUpTransferArt --");
            // Pommes sits in Bureau's cart, so the popup asks. This radio button moves it out of
            // the cart.
            HeadlessPlatform.Find<SfRadioButton>("rbtnTransferArt").IsChecked = true;
            Ui.Click("btnOK");
            Gone("Pommes");
            Assert.Null(Item("Pommes"));
            var moved = Item("Pommes", "Bureau");
            // Bureau's cart row with quantity 3 becomes a to-buy row carrying Maison's quantity 1,
            // marked as moved.
            Assert.Equal(("Out", 1f, true), (moved.InOut, moved.QteArt, moved.IsMoved));
            // Bureau's catalogue row is ticked with quantity 1, and Maison's is unticked.
            Assert.Equal((true, 1f, false), (Art("Pommes", "Bureau").IsChk, Art("Pommes", "Bureau").QteArt, Art("Pommes").IsChk));

            Ui.Answer("Bureau");
            Swipe("Eau", "Déplacer");
            See("-- popup PopUpTransferArtFav --");
            Ui.Click("btnOK");
            Until(() => Item("Eau", "Bureau") != null);
            var copy = Item("Eau", "Bureau");
            // Eau is a favourite in Bureau, so the copy takes the favourite's price 0.8 and note.
            Assert.Equal(("Out", 1f, 0.8f, "Evian"), (copy.InOut, copy.QteArt, copy.Prix, copy.Note));
            Assert.True(Art("Eau", "Bureau").IsChk && Art("Eau", "Bureau").QteArt == 1);
            // Unlike the cart case, Maison keeps its Eau.
            Assert.NotNull(Item("Eau"));
            See("Eau");
        }

        [Fact]
        public void EverythingGoesInTheCartAndEmptyingTheListAsksOnlyWhenSet()
        {
            Open();
            Add("Pommes", "Eau");
            Ui.Tool("Tout mettre dans le panier");
            See("Tous les articles sont dans le panier.");
            Gone("Pommes");
            // Sending everything to the cart marks each item In and checked.
            Assert.True(Paniers().All(p => p.InOut == "In" && p.IsChk));
            Ui.Tool("Vider la liste");
            Until(() => Paniers().Count == 0);
            See("La liste est vide.");
            // EmptyCartConfirm is off, so the list is emptied without any alert.
            Assert.Empty(HeadlessPlatform.Questions.Where(q => q.Kind == "alert"));

            var param = Settings;
            // Confirmation is switched on in the database mid-test, without reopening the list.
            param.EmptyCartConfirm = true;
            App.Database.SaveParametreAsync(param).Wait();
            Add("Pommes");
            Ui.Answer(false);
            Ui.Tool("Vider la liste");
            Until(() => HeadlessPlatform.Questions.Any(q => q.Message == "Retirer tous les articles de cette liste ?"));
            Assert.NotNull(Item("Pommes"));
            Ui.Answer(true);
            Ui.Tool("Vider la liste");
            Until(() => Paniers().Count == 0);
        }

        [Fact]
        public void MarkingAllItemsAsFavouritesShowsThemOnTheFavouritesTab()
        {
            Open(null, "Maison", "Bureau");
            Add("Pommes", "Eau");
            // Eau goes to the cart before marking, yet is marked below, so cart items count too.
            Tick("Eau");
            Gone("Eau");
            Ui.Tool("Tout ajouter aux favoris");
            Until(() => Art("Pommes").IsFav && Art("Eau").IsFav);
            // Only this list's catalogue is touched: Poires, which is not on the list, and
            // Bureau's rows stay as they were.
            Assert.False(Art("Poires").IsFav || Art("Pommes", "Bureau").IsFav);
            Round("add");
            Until(() => Ui.Current is ArtPanierFavoriPage);
            // On the favourites tab, Pommes (to buy) shows ticked with quantity 1, while Eau (in
            // the cart) shows unticked.
            See("# Fruits\n- [image] | Pommes | 1 | [x]\n# Boissons\n- [image] | Eau | [ ]");
            Assert.DoesNotContain("Poires", Ui.Screen);
        }

        [Fact]
        public void LockingTheCartShowsTheOverlayKeptAcrossVisits()
        {
            Open();
            Ui.Tool("Activer le verrouillage");
            // The menu item only enables locking. The md-lock button engages it, showing the
            // overlay and setting PanierLockedOn.
            Until(() => Settings.PanierLocked);
            Round("md-lock");
            See("<FondProgressRing.png>");
            Until(() => Settings.PanierLockedOn);
            Show(1);
            // The overlay covers the cart tab as well.
            See("<FondProgressRing.png>");

            Show(0);
            See("<FondProgressRing.png>");
            Round("md-lock-open");
            Gone("<FondProgressRing.png>");
            Until(() => !Settings.PanierLockedOn);
            Round("md-lock");
            // Turning locking off also removes an engaged overlay, and no lock button stays
            // visible.
            Ui.Tool("Désactiver le verrouillage");
            Gone("<FondProgressRing.png>");
            Until(() => !Settings.PanierLocked);
            Assert.DoesNotContain(All<CircleButton>(Ui.Current), b => b.Icon.StartsWith("md-") && b.IsVisible);
        }

        [Fact]
        public void SharingSendsTheListGroupedByCategoryAndAnEmptyListGetsTheAlert()
        {
            // The empty list must raise the "nothing to share" alert before anything is added.
            Open(p => p.EmptyCartConfirm = true);
            Ui.Tool("Share.png");
            Until(() => HeadlessPlatform.Questions.Any(q => q.Message == "Il n'y a aucun article à partager."));
            Add("Pommes", "Poires", "Eau");
            // Price 0 with a note shows whether the note reaches the shared text.
            Price("Pommes", 2, 0, "bio");
            Show(0);
            See("bio");
            var shared = new StringWriter();
            // The share text is read from Console.Out, so the writer is swapped around the click
            // and restored in finally even if the click throws.
            var console = Console.Out;
            Console.SetOut(shared);
            try { Ui.Tool("Share.png"); }
            finally { Console.SetOut(console); }
            // Categories are upper-cased, the note is in parentheses, and line endings are
            // normalised to "\n" so the check holds on any platform.
            Assert.Equal("Share: Partager la liste\nSubject: Liste de courses\nListe de courses : Maison\n\nFRUITS:\n- Pommes  (bio)   2 kg\n- Poires     1 kg\n\nBOISSONS:\n- Eau     1 pièce\n\n\n",
                shared.ToString().Replace(Environment.NewLine, "\n"));

            // The list shown still follows the items after a share.
            Tick("Pommes");
            Gone("Pommes");

            // Shared right after "Vider la liste" (Oui): the list is empty, so the alert and no share.
            Ui.Answer(true);
            Ui.Tool("Vider la liste");
            Until(() => Paniers().Count == 0);
            Console.SetOut(shared = new StringWriter());
            // The count is 2 because the first alert of this test is still in Questions.
            try { Ui.Tool("Share.png"); Until(() => HeadlessPlatform.Questions.Count(q => q.Message == "Il n'y a aucun article à partager.") == 2); }
            finally { Console.SetOut(console); }
            Assert.DoesNotContain("Share:", shared.ToString());
        }

        [Fact]
        public void TheLoyaltyCardShowsWhenStoredAndAnAlertWhenNone()
        {
            Open();
            Ui.Tool("Fidelity_card.png");
            Until(() => HeadlessPlatform.Questions.Any(q => q.Message == "Aucune carte de fidélité pour cette liste."));
            // Index 0 is Maison, the only list.
            var list = App.Database.GetListeAchatsAsync().Result[0];
            list.BarCNum = "0490900786348";
            App.Database.SaveListeAchatsAsync(list).Wait();
            Ui.Tool("Fidelity_card.png");
            Until(() => Ui.Current is FidelityCardViewPage);
            See("0490900786348");
            // Exactly one alert means the stored number opened the card page instead of alerting
            // again.
            Assert.Single(HeadlessPlatform.Questions.Where(q => q.Kind == "alert"));
        }

        [Fact]
        public void AProductPictureIsTheOneOfTheRowTapped()
        {
            Open();
            Add("Pommes", "Poires", "Eau");
            // Pommes goes to the cart, so its picture is read from tab 1.
            Tick("Pommes");
            Gone("Pommes");
            Assert.Equal(SKColors.Blue, Popup("Eau"));
            // Poires has no picture; the popup's image reads as white.
            Assert.Equal(SKColors.White, Popup("Poires"));
            Show(1);
            Assert.Equal(SKColors.Red, Popup("Pommes"));
        }

        // Taps the row's picture and reads the middle of the picture the popup shows.
        static SKColor Popup(string name)
        {
            // Taps the row's picture button, then waits for the topmost popup's first image to get
            // a source.
            All<ImageButton>(Row(name)).First().SendClicked();
            Image image = null;
            Until(() => (image = All<Image>(PopupNavigation.Instance.PopupStack.Last()).First()).Source != null);
            // Assumes the popup's image comes from a StreamImageSource; the decoded stream is
            // disposed after use.
            using var stream = ((StreamImageSource)image.Source).Stream(CancellationToken.None).Result;
            using var bitmap = SKBitmap.Decode(stream);
            // The popup is closed before the pixel is read, so the next call starts with no popup
            // open.
            PopupNavigation.Instance.PopAsync().Wait();
            var c = bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
            // Integer division snaps each channel to 0 or 255. For example, 200 / 128 = 1 gives
            // 255 and 100 / 128 = 0 gives 0, so small encoding shifts still compare equal to Red,
            // Blue or White.
            return new SKColor((byte)(c.Red / 128 * 255), (byte)(c.Green / 128 * 255), (byte)(c.Blue / 128 * 255));
        }

        [Fact]
        public void SwipeHelpShowsOnceWithItemsUntilDismissedUnlessHidden()
        {
            App.displaySwipeHelper = false; // a new session of the app
            // The hint is turned back on. It must not show on an empty list, then show once when
            // the first item arrives.
            Open(p => p.HideSwipeHelper = false);
            Assert.DoesNotContain("Faites glisser", Ui.Screen);
            Add("Pommes");
            See("Faites glisser un article pour le modifier, le déplacer ou le supprimer.");
            Ui.Click("OK");
            Gone("Faites glisser");
            // After OK, returning to the tab in the same session does not bring it back.
            Show(0);
            See("Pommes");
            Assert.DoesNotContain("Faites glisser", Ui.Screen);

            App.displaySwipeHelper = false;
            // Open again with the default hidden setting: a new session shows no hint.
            Open();
            Add("Pommes");
            Assert.DoesNotContain("Faites glisser", Ui.Screen);
        }
    }
}
