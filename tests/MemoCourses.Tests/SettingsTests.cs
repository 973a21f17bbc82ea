/*
 * Drives the app through its settings, backup, loyalty-card, recipient, help and about screens as
 * a user would. Each test starts with Ui.Start on a fresh data folder, then checks both what
 * Ui.Screen renders and what the database holds. Open taps a menu entry, returns the navigation
 * stack to its root, selects a list row and waits for the expected page. Rebuilt wraps actions
 * that replace MainPage, and Scan writes a barcode picture with Picture and points the scan at it
 * through an environment variable. Dialog answers are queued with Ui.Answer before the action that
 * asks, and the questions shown are read back from HeadlessPlatform.Questions.
 */
using System;
using System.IO;
using System.Linq;
using Headless;
using MemoCourses.Models;
using MemoCourses.Resx;
using MemoCourses.Views;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xunit;
using ZXing;

namespace MemoCourses.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Reads the first parameter row synchronously through .Result, so each access queries the
        /// database again; WaitFor conditions rely on that to poll until the app's asynchronous
        /// save has landed.
        /// </summary>
        static Parametre Param => App.Database.GetParamAsync().Result[0];
        /// <summary>
        /// The cast assumes the detail page is a NavigationPage; Open's PopToRootAsync and the
        /// wallpaper test's bar colour checks both go through it.
        /// </summary>
        static NavigationPage Nav => (NavigationPage)Ui.Main.Detail;
        /// <summary>
        /// True if any dialog shown since the last start carried exactly this message, whatever its
        /// answer; Ui.Start clears the question log, so earlier tests never count.
        /// </summary>
        static bool Asked(string message) => HeadlessPlatform.Questions.Any(q => q.Message == message);
        /// <summary>
        /// On Unix, .NET resolves this folder from XDG_DATA_HOME, which Ui.Start points at a new
        /// directory, so every path here is private to the running test.
        /// </summary>
        static string Data(string file) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), file);

        /// <summary>
        /// Depth-first search that returns e itself when it is a T, otherwise the first match found
        /// in its logical children taken in order, or null when the subtree has none; the first
        /// match in child order wins, not the shallowest one.
        /// </summary>
        static T First<T>(Element e) where T : Element =>
            e is T t ? t : ((IElementController)e).LogicalChildren.Select(First<T>).FirstOrDefault(x => x != null);

        static void NewList(string name)
        {
            // The name is queued before the tap because the plus button's prompt takes its answer
            // from the queue; the wait then looks for the new row the way Render draws it, between
            // bars.
            Ui.Answer(name);
            Ui.Tool("plus.png");
            Ui.WaitFor(() => Ui.Screen.Contains("| " + name + " |"));
        }

        static void Open(string menu, string list, Type page)
        {
            Ui.Menu(menu);
            // Selecting a menu entry can leave a pushed page on top, so popping to the root makes
            // that entry's list page current before its ListView is searched.
            Nav.PopToRootAsync().Wait();
            var lists = First<ListView>(Ui.Current);
            // Setting SelectedItem opens the list's page as a tap would; First throws when no row
            // carries that list name.
            lists.SelectedItem = HeadlessPlatform.Rows(lists).Select(r => r.BindingContext).First(l => ((ListeAchats)l).NomListe == list);
            Ui.WaitFor(() => page.IsInstanceOfType(Ui.Current));
        }

        static void Tab(int i)
        {
            // Assumes the current page sits directly inside a TabbedPage; i is a zero-based index
            // into its children, so Tab(1) selects the second tab.
            var tabs = (TabbedPage)Ui.Current.Parent;
            tabs.CurrentPage = tabs.Children[i];
        }

        // The user's tap: every recognizer of the picture fires.
        static void TapImage(string name)
        {
            var image = HeadlessPlatform.Find<Image>(name);
            foreach (TapGestureRecognizer g in image.GestureRecognizers) g.SendTapped(image);
        }

        // The app is rebuilt (a new MainPage) by the action.
        static void Rebuilt(Action action)
        {
            // The old MainPage is captured before the action so the wait can tell the new one
            // apart, and it also waits until no "(busy)" marker is rendered, so the rebuilt page
            // has finished loading before any assertion runs.
            var old = Ui.Main;
            action();
            Ui.WaitFor(() => Ui.Main != old && !Ui.Screen.Contains("(busy)"));
        }

        [Fact]
        public void SwitchesAreSavedAndTakeEffect()
        {
            Ui.Start();
            NewList("Maison");
            Ui.Menu("Paramètres");
            var page = (ParametreDestPage)Ui.Current;
            // Each named switch is flipped through the first row of its list view; the wait below
            // then checks that every one reached the parameter row, with side effects such as the
            // help text colour and the list's logo column width dropping to 0 once the logo is
            // hidden.
            foreach (var (list, on) in new[] { ("ParametreListView", false), ("ScreenLockListView", true), ("PanierLockListView", true),
                ("PanierEmptyConfirm", true), ("SwipeSwitch", true), ("LogoOnOff", false) })
                First<Switch>(HeadlessPlatform.Rows(page.FindByName<View>(list))[0]).IsToggled = on;
            Ui.WaitFor(() => Param is var p && !p.HelpScreensEnabled && p.HelpScreenTxtColor == "Gray" && p.AutoScreenLockEnabled
                && p.PanierLocked && p.EmptyCartConfirm && p.HideSwipeHelper && !p.LogoIsVisible
                && App.Database.GetListeAchatsAsync().Result.Single().LogoColWidth == 0);
            Assert.True(Xamarin.Essentials.DeviceDisplay.KeepScreenOn);
            // KeepScreenOn is cleared by hand and the app resumed, so the screen-lock setting must
            // set it again on resume and not only when the switch changes.
            Xamarin.Essentials.DeviceDisplay.KeepScreenOn = false;
            Ui.App.SendResume();
            Assert.True(Xamarin.Essentials.DeviceDisplay.KeepScreenOn);

            Open("Listes de courses", "Maison", typeof(Panier_achatsPage));
            // The lock button is a private field of the page, read by reflection; its visibility
            // follows the cart-lock switch turned on above.
            var locked = (VisualElement)typeof(Panier_achatsPage).GetField("CircleBtnLock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Ui.Current);
            Ui.WaitFor(() => locked.IsVisible);
            // The new list's page must not show that text, yet "Vider la liste" still has to raise
            // the Panier_achatsPage_SL06 dialog, which the confirmation switch turned on above.
            Assert.DoesNotContain("La liste est vide.", Ui.Screen);
            Ui.Tool("Vider la liste");
            Ui.WaitFor(() => Asked(AppResources.Panier_achatsPage_SL06));
        }

        [Fact]
        public void TextSizeIsSavedAndTheCartItemsFollowIt()
        {
            Ui.Start();
            App.Database.SaveCategorieAsync(new Categorie { NomCat = "Fruits" }).Wait();
            App.Database.SaveArticleAsync(new Article { Name = "Pomme", NomCat = "Fruits", UniteMesure = "kg" }).Wait();
            NewList("Maison");
            // A cart row is saved directly with font size 18; choosing the small radio button must
            // rewrite it to 14 together with the parameter's NameTextSize "14", which is why the
            // wait checks both.
            App.Database.SavePanierAsync(new Panier { NomListe = "Maison", Name = "Pomme", NomCat = "Fruits", InOut = "In", QteArt = 2, NameFontSize = 18 }).Wait();
            Ui.Menu("Paramètres");
            HeadlessPlatform.Find<SfRadioButton>("rbtnSmall").IsChecked = true;
            Ui.WaitFor(() => Param.NameTextSize == "14" && App.Database.GetPanierAsync().Result.Single().NameFontSize == 14);
            Assert.Contains("[ ] Grande\n[ ] Moyenne\n[x] Petite", Ui.Screen);

            Open("Listes de courses", "Maison", typeof(Panier_achatsPage));
            // The second tab of the list's page is where the cart row for Pomme is rendered.
            Tab(1);
            Ui.WaitFor(() => Ui.Screen.Contains("Pomme"));
            var row = (ViewCell)HeadlessPlatform.Rows(First<ListView>(Ui.Current)).Single();
            // First<Label> takes the row's first label in child order, which must carry the size
            // 14 chosen above.
            Assert.Equal(14, First<Label>(row.View).FontSize);
        }

        [Fact]
        public void LanguageChangeSwitchesTextsDatabaseAndMenu()
        {
            Ui.Start();
            NewList("Maison");
            Ui.Menu("Paramètres");
            // The wait lets the picker's change enable the save button before it is clicked; index
            // 0 is the entry the assertions below expect to be English.
            HeadlessPlatform.Find<Picker>("picker").SelectedIndex = 0;
            Ui.WaitFor(() => HeadlessPlatform.Find<Button>("btnSaveLanguage").IsEnabled);
            Rebuilt(() => Ui.Click("btnSaveLanguage"));
            // App.Languagechanged is polled until cleared, which marks the end of the app's
            // language switch.
            Ui.WaitFor(() => !App.Languagechanged);

            Ui.Main.IsPresented = true;
            var screen = Ui.Screen;
            Assert.Contains("== My lists ==", screen);
            Assert.Contains("| Settings", screen);
            // The French list made before the switch is absent because the English database is now
            // in use, as the name check below confirms.
            Assert.DoesNotContain("Maison", screen);
            Assert.Equal("MemoCourses_EN.db3", App.DatabaseName);
            // All three database files must carry the new language in their first parameter row,
            // so the choice holds whichever database is opened next.
            foreach (var db in new[] { "MemoCourses.db3", "MemoCourses_IT.db3", "MemoCourses_EN.db3" })
                using (var c = new SQLite.SQLiteConnection(Data(db)))
                    Assert.Equal("EN", c.Table<Parametre>().First().Language);
            Ui.Menu("Settings");
            Assert.Contains("Picker : English", Ui.Screen);
        }

        [Fact]
        public void WallpaperFromSettingsAndListsMenuColoursBarAndCheckBoxes()
        {
            Ui.Start();
            App.Database.SaveCategorieAsync(new Categorie { NomCat = "Fruits" }).Wait();
            App.Database.SaveArticleAsync(new Article { Name = "Pomme", NomCat = "Fruits", UniteMesure = "kg" }).Wait();
            NewList("Maison");
            Ui.Menu("Paramètres");
            Tab(1);
            // Tapping a wallpaper thumbnail rebuilds the app. Afterwards the parameter row names
            // the picture, the navigation bar takes its colour and the existing article-in-cart
            // row stores the same value as its checkbox colour.
            Rebuilt(() => TapImage("image3"));
            Assert.Equal("wallpapers_3.png", Param.WallpaperName);
            Ui.WaitFor(() => Nav.BarBackgroundColor == Color.FromHex("#09506B"));
            Assert.Contains("<wallpapers_3.png>", Ui.Screen);
            Assert.Equal("#09506B", App.Database.GetArtPanierAsync().Result.Single().ColorChkBox);

            // The wallpaper page is reached a second time from the lists page's toolbar item; this
            // route must give the same result and also update App.colorChkBox.
            Ui.Tool("Fond d'écran");
            Rebuilt(() => TapImage("image4"));
            Assert.Equal("wallpapers_4.png", Param.WallpaperName);
            Ui.WaitFor(() => Nav.BarBackgroundColor == Color.FromHex("#725702"));
            Assert.Equal("#725702", App.colorChkBox);
            Assert.Equal("#725702", App.Database.GetArtPanierAsync().Result.Single().ColorChkBox);
        }

        [Fact]
        public void VersionsTabShows()
        {
            Ui.Start();
            Ui.Menu("Paramètres");
            Tab(2);
            // Render writes the tab header with the selected tab bracketed, followed by the page's
            // text, so the version line must match exactly.
            Assert.Contains("Tabs: Général | Fond d'écran | [Versions]\nMemo Courses 5.8.1", Ui.Screen);
        }

        [Fact]
        public void OneDriveSignInBackupRestoreAndSignOut()
        {
            // Sets the user name the sign-in returns; after connecting, the screen shows it with
            // an @localhost address.
            Environment.SetEnvironmentVariable("STUB_SIGNIN_USER", "Marie");
            Ui.Start();
            NewList("Maison");
            Ui.Menu("Sauvegarde / Restauration");
            // Backup stays disabled until signed in, and connecting enables both restore and
            // backup.
            Assert.False(HeadlessPlatform.Find<Button>("btnBackup").IsEnabled);
            Ui.Click("btnConnect");
            Ui.WaitFor(() => HeadlessPlatform.Find<Button>("btnRestore").IsEnabled && HeadlessPlatform.Find<Button>("btnBackup").IsEnabled);
            Assert.Contains("Marie\nMarie@localhost\n[Se déconnecter]", Ui.Screen);

            // The true answer is queued for the restore confirmation. With no backup made yet,
            // restore ends on Backup_BackupPage_SL11 and never reaches SL05.
            Ui.Answer(true);
            Ui.Click("btnRestore");
            Ui.WaitFor(() => Asked(AppResources.Backup_BackupPage_SL11));
            Assert.False(Asked(AppResources.Backup_BackupPage_SL05));

            Ui.Click("btnBackup");
            Ui.WaitFor(() => Asked(AppResources.Backup_BackupPage_SL01));
            // The backup lands under OneDrive/AppRoot in the data folder, so the test can check
            // the file directly.
            Assert.True(File.Exists(Data("OneDrive/AppRoot/MemoCourses.db3")));
            Ui.Menu("Listes de courses");
            NewList("Bureau");
            Ui.Menu("Sauvegarde / Restauration");
            Ui.Answer(true);
            // Restoring rebuilds the app on the backed-up database: the list made after the backup
            // is gone and the earlier one is back.
            Rebuilt(() => Ui.Click("btnRestore"));
            Assert.True(Asked(AppResources.Backup_BackupPage_SL05));
            Ui.WaitFor(() => Ui.Screen.Contains("| Maison |"));
            Assert.DoesNotContain("Bureau", Ui.Screen);

            Ui.Menu("Sauvegarde / Restauration");
            Ui.Answer(true);
            // Signing out asks for the confirmation answered true above; afterwards the user name
            // is gone and backup is disabled again.
            Ui.Click("Se déconnecter");
            Ui.WaitFor(() => !Ui.App.IsSignedIn);
            Assert.True(Asked(AppResources.Backup_BackupPage_SL10));
            Assert.DoesNotContain("Marie", Ui.Screen);
            Assert.False(HeadlessPlatform.Find<Button>("btnBackup").IsEnabled);
        }

        [Fact]
        public void LocalBackupAndRestore()
        {
            Ui.Start();
            NewList("Maison");
            Ui.Menu("Sauvegarde / Restauration");
            Tab(1);
            // Local backup on the second tab writes Backup/MemoCourses.db3 under the data folder.
            Ui.Click("btnLocalBackup");
            Ui.WaitFor(() => Asked(AppResources.Backup_BackupPage_SL01));
            Assert.True(File.Exists(Data("Backup/MemoCourses.db3")));
            Ui.Menu("Listes de courses");
            NewList("Bureau");
            Ui.Menu("Sauvegarde / Restauration");
            // Local restore is not wrapped in Rebuilt: it ends on the SL07 message, and the lists
            // page has to be reopened to show the restored content.
            Ui.Click("btnLocalRestore");
            Ui.WaitFor(() => Asked(AppResources.Backup_BackupPage_SL07));

            Ui.Menu("Listes de courses");
            Ui.WaitFor(() => !Ui.Screen.Contains("Bureau"));
            NewList("Ecole");
            // The list created after restoring is stored after the restored one, so the restored
            // database also takes new writes and does not only serve reads.
            Assert.Equal(new[] { "Maison", "Ecole" }, App.Database.GetListeAchatsAsync().Result.Select(l => l.NomListe));
        }

        [Fact]
        public void ResetToTheBundledDatabaseKeepsTheLanguage()
        {
            Ui.Start();
            NewList("Maison");
            Ui.Menu("Paramètres");
            // Turns the help screens off so that the reset can be seen to bring them back.
            First<Switch>(HeadlessPlatform.Rows(((ParametreDestPage)Ui.Current).FindByName<View>("ParametreListView"))[0]).IsToggled = false;
            Ui.WaitFor(() => !Param.HelpScreensEnabled);
            Ui.Menu("Sauvegarde / Restauration");
            Tab(2);
            Ui.Answer(true);
            // Resetting rebuilds the app on the bundled database; its confirmation answer is
            // queued first.
            Rebuilt(() => Ui.Click("btnRestoreInit"));

            Assert.True(Asked(AppResources.Backup_DatabasePage_SL02));
            // The language stays FR while the help setting returns to true and the earlier list is
            // gone, which leaves the empty-list hint on screen.
            Assert.Equal("FR", Param.Language);
            Assert.True(Param.HelpScreensEnabled);
            Ui.WaitFor(() => Ui.Screen.Contains("Touchez + pour créer une liste."));
            Ui.Main.IsPresented = true;
            Assert.Contains("| Paramètres", Ui.Screen);
            Ui.Main.IsPresented = false;
            NewList("Bureau");
            // Single proves that the reset left no other list behind.
            Assert.Equal("Bureau", App.Database.GetListeAchatsAsync().Result.Single().NomListe);
        }

        static string Picture(BarcodeFormat format, string code)
        {
            // Encodes the code as raw pixels at 400 by 200 with a margin of 10. The bitmap below
            // is built from the same width and height, and Pixels.Length bytes are copied into its
            // buffer, which assumes both use 4 bytes per pixel with the same row layout.
            var px = new BarcodeWriterPixelData { Format = format, Options = new ZXing.Common.EncodingOptions { Width = 400, Height = 200, Margin = 10 } }.Write(code);
            using var bmp = new SkiaSharp.SKBitmap(new SkiaSharp.SKImageInfo(px.Width, px.Height, SkiaSharp.SKColorType.Bgra8888));
            System.Runtime.InteropServices.Marshal.Copy(px.Pixels, 0, bmp.GetPixels(), px.Pixels.Length);
            // The file is named after the code, so scanning the same code twice overwrites the
            // picture.
            var path = Data(code + ".png");
            File.WriteAllBytes(path, bmp.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray());
            return path;
        }

        static void Scan(string list, BarcodeFormat format, string code)
        {
            Open("Cartes de fidélité", list, typeof(FidelityCardScanPage));
            // The variable names the picture the scan reads, and it is cleared once the code has
            // reached the list so a later scan does not reuse it.
            Environment.SetEnvironmentVariable("STUB_SCAN_PICTURE", Picture(format, code));
            Ui.Click("ButtonScanDefault");
            // Waits until the scanned code is stored as BarCNum on that list's row.
            Ui.WaitFor(() => App.Database.GetListeAchatsAsync().Result.Any(l => l.NomListe == list && l.BarCNum == code));
            Environment.SetEnvironmentVariable("STUB_SCAN_PICTURE", null);
        }

        [Fact]
        public void LoyaltyCardIsScannedStoredAndShownFromTheList()
        {
            Ui.Start();
            NewList("Maison");
            NewList("Bureau");
            // An EAN-13 card stored on Maison must show both as a barcode image and as its
            // bracketed number.
            Scan("Maison", BarcodeFormat.EAN_13, "4006381333931");
            var barcode = HeadlessPlatform.Find<ZXing.Net.Mobile.Forms.ZXingBarcodeImageView>("barcode");
            Assert.True(barcode.IsVisible && barcode.Matrix != null);
            Assert.Contains("[4006381333931]", Ui.Screen);

            Open("Listes de courses", "Maison", typeof(Panier_achatsPage));
            // The card item on the list page opens the view page, which must redraw the stored
            // format and value.
            Ui.Tool("Fidelity_card.png");
            Ui.WaitFor(() => Ui.Current is FidelityCardViewPage);
            barcode = HeadlessPlatform.Find<ZXing.Net.Mobile.Forms.ZXingBarcodeImageView>("barcode");
            Assert.True(barcode.IsVisible && barcode.BarcodeFormat == BarcodeFormat.EAN_13 && barcode.BarcodeValue == "4006381333931");

            // An EAN-8 card on Bureau is stored the same way, yet viewing it raises
            // FidelityCardViewPage_SL01 and leaves the barcode hidden.
            Scan("Bureau", BarcodeFormat.EAN_8, "96385074");
            Open("Listes de courses", "Bureau", typeof(Panier_achatsPage));
            Ui.Tool("Fidelity_card.png");
            Ui.WaitFor(() => Asked(AppResources.FidelityCardViewPage_SL01));
            Assert.False(Ui.Current.FindByName<View>("barcode").IsVisible);
        }

        static void SaveRecipient(string name, string mail)
        {
            Ui.WaitFor(() => Ui.Current is DestinataireEntry);
            // Counting the questions before saving lets the wait end either on a new validation
            // message or on the return to the recipients page, since each save leads to one of the
            // two.
            var asked = HeadlessPlatform.Questions.Count;
            HeadlessPlatform.Find<Entry>("entryDest").Text = name;
            HeadlessPlatform.Find<Entry>("entryMail").Text = mail;
            Ui.Tool("save.png");
            Ui.WaitFor(() => HeadlessPlatform.Questions.Count > asked || Ui.Current is DestinatairePage);
        }

        [Fact]
        public void RecipientsAreAddedCheckedEditedAndDeleted()
        {
            Ui.Start();
            Ui.Menu("Destinataires");
            Ui.Tool("plus.png");
            SaveRecipient("Paul", "paul@mail.fr");
            Ui.Tool("plus.png");
            // Each of the four saves from here is refused with its own message, in the order
            // asserted below, and the entry page stays open for the next; the last one reuses an
            // existing name with a new address.
            SaveRecipient("", "anne@mail.fr");
            SaveRecipient("Anne", "");
            SaveRecipient("Anne", "anne@mail");
            SaveRecipient("Paul", "anne@mail.fr");
            Assert.Equal(new[] { AppResources.DestinataireEntry_SL04, AppResources.DestinataireEntry_SL01, AppResources.DestinataireEntry_SL02, AppResources.DestinataireEntry_SL03 },
                HeadlessPlatform.Questions.Select(q => q.Message));
            SaveRecipient("Anne", "anne@mail.fr");
            // Anne is rendered before Paul even though she was saved after him.
            Ui.WaitFor(() => Ui.Screen.Contains("- Anne | anne@mail.fr\n- Paul | paul@mail.fr"));

            var grid = HeadlessPlatform.Find<Syncfusion.SfDataGrid.XForms.SfDataGrid>("DestListView");
            // Index 1 opens Paul's entry for editing, and saving updates his address instead of
            // adding a row.
            grid.TapRow(1);
            SaveRecipient("Paul", "paul.martin@news.mail.info");
            grid.TapRow(0);
            Ui.WaitFor(() => Ui.Current is DestinataireEntry);
            Ui.Tool("delete.png");
            // Only Paul with his edited address may remain, both on screen and as the single row
            // in the database.
            Ui.WaitFor(() => Ui.Screen.Contains("# NomDest | AdresseMail\n- Paul | paul.martin@news.mail.info\n"));
            Assert.Equal("paul.martin@news.mail.info", App.Database.GetDestAsync().Result.Single().AdresseMail);
        }

        [Fact]
        public void HelpTabsAndAboutContacts()
        {
            Ui.Start();
            Ui.Menu("Aide");
            var tabs = (TabbedPage)Nav.RootPage;
            // There are nine help tabs. Each tab, numbered from 1, must show its bracketed number,
            // its AidePage0{i}_L01 text and its French picture; the fixed 0 in the key holds only
            // while there are fewer than ten.
            Assert.Equal(9, tabs.Children.Count);
            foreach (var (tab, i) in tabs.Children.Select((t, i) => (t, i + 1)))
            {
                tabs.CurrentPage = tab;
                Assert.Contains($"[{i}]", Ui.Screen);
                Assert.Contains($"{AppResources.ResourceManager.GetString($"AidePage0{i}_L01")}\n<aide0{i}_fr.png>", Ui.Screen);
            }

            Ui.Menu("À propos");
            // E-mail and browser launches come out on the console, so Console.Out is swapped for a
            // StringWriter and restored in finally, even when a tap throws.
            var device = new StringWriter();
            var console = Console.Out;
            Console.SetOut(device);
            try
            {
                foreach (var link in new[] { "support@editor.example", "www.editor.example" })
                {
                    var label = HeadlessPlatform.Find<Label>(link);
                    ((TapGestureRecognizer)label.GestureRecognizers[0]).SendTapped(label);
                }
                Ui.Click("Voir sur Google Play");
                Ui.Click("Visiter le site web");
            }
            finally { Console.SetOut(console); }
            // Four launches in tap order. The mail label opens an e-mail with the AboutPage_SL01
            // subject, and the site label and the site button open the same address.
            Assert.Equal("Email to: support@editor.example\nSubject: " + AppResources.AboutPage_SL01 + "\n\nBrowser: https://www.editor.example/\n"
                + "Browser: https://play.google.com/store/apps/details?id=com.TorroTo.memocourses\nBrowser: https://www.editor.example/\n", device.ToString());
        }
    }
}
