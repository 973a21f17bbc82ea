using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Headless;
using MemoCourses.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MemoCourses.Tests
{
    /// <summary>Starts the app as the host does, on a fresh data folder, and drives it as a user.</summary>
    static class Ui
    {
        public static App App;
        public static MainPage Main => (MainPage)App.MainPage;

        // The app's statics as a new process has them, put back before each start.
        static readonly FieldInfo[] Statics = typeof(App).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Where(f => !f.IsInitOnly && !f.IsLiteral).ToArray();
        static readonly object[] Initial = Statics.Select(f => f.GetValue(null)).ToArray();

        /// <summary>Starts on a fresh data folder, or on the last one as a new process would.</summary>
        public static void Start(bool sameFolder = false)
        {
            if (!sameFolder)
            {
                var data = Path.Combine(Path.GetTempPath(), "memocourses-tests", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(data);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            }
            HeadlessPlatform.Init();
            HeadlessPlatform.Overlays = () => PopupNavigation.Instance.PopupStack;
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync().Wait();
            HeadlessPlatform.Answers.Clear();
            HeadlessPlatform.Questions.Clear();
            for (int i = 0; i < Statics.Length; i++)
                Statics[i].SetValue(null, Initial[i]);
            HeadlessPlatform.UseMainLoop();
            App = new App();
            HeadlessPlatform.Start(App);
            // The last start's pages may still take messages (a new process has none): collect them.
            GC.Collect();
            Settle();
        }

        public static string Screen { get { Settle(); return HeadlessPlatform.Render(); } }

        /// <summary>Lets the app finish what the user's last action started.</summary>
        public static void Settle() => HeadlessPlatform.Settle();

        public static Page Current => HeadlessPlatform.CurrentPage;

        public static void Answer(params object[] answers)
        {
            foreach (var a in answers)
                HeadlessPlatform.Answers.Enqueue(a);
        }

        /// <summary>Taps the menu entry with this text.</summary>
        public static void Menu(string title)
        {
            var menu = (ListView)((ContentPage)Main.Master).FindByName("ListViewMenu");
            menu.SelectedItem = menu.ItemsSource.Cast<Models.HomeMenuItem>().SingleOrDefault(m => m.Title == title) ?? throw new Exception(string.Join(",", menu.ItemsSource.Cast<Models.HomeMenuItem>().Select(m => m.Title)));
        }

        /// <summary>Lets the app run until the condition holds.</summary>
        public static void WaitFor(Func<bool> done, int seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                Settle();
                if (done())
                    return;
                if (DateTime.Now > end)
                    throw new TimeoutException("Timed out; screen:\n" + Screen);
            }
        }

        public static void Click(string textOrName) => HeadlessPlatform.Find<Button>(textOrName).SendClicked();

        public static void Tool(string textOrIcon)
        {
            var items = Enumerable.Empty<ToolbarItem>();
            for (Element e = Current; e != null; e = e.Parent)
                if (e is Page p)
                    items = items.Concat(p.ToolbarItems);
            var item = items.First(t => t.Text == textOrIcon || (t.IconImageSource as FileImageSource)?.File == textOrIcon);
            ((IMenuItemController)item).Activate();
        }
    }
}
