// Stands in for the Android host of Xamarin.Forms (FormsAppCompatActivity, its Platform and page
// renderers), which these machines lack: it sets up the platform services, sends Appearing and
// Disappearing as pages come and go on screen, marks shown pages platform-enabled and answers
// the dialogs (DisplayAlert, DisplayPromptAsync, DisplayActionSheet) from a queue that a test or
// the start fills. Render.cs prints the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    /// <summary>A dialog the app showed, with the button or text it got.</summary>
    public sealed class Question
    {
        public string Kind, Title, Message, Answer;
        public string[] Buttons;
        public override string ToString() =>
            $"? {Kind} \"{Title}\" {(Message == null ? "" : Message + " ")}[{string.Join("/", Buttons.Where(b => b != null))}] -> {Answer ?? "(cancel)"}";
    }

    public static partial class HeadlessPlatform
    {
        static bool _init;
        static readonly object Subscriber = new object();
        static readonly ConditionalWeakTable<Page, object> Hooked = new ConditionalWeakTable<Page, object>();
        static Application _app;
        static List<Page> _shown = new List<Page>();

        /// <summary>What the user answers, in order: bool (alert: accept or not) or the button
        /// text, string for a prompt (null: cancel) or an action sheet. Empty: cancel.</summary>
        public static readonly Queue<object> Answers = new Queue<object>();
        /// <summary>Every dialog asked so far.</summary>
        public static readonly List<Question> Questions = new List<Question>();
        /// <summary>Pages shown above the current page (popups), bottom first; null: none.</summary>
        public static Func<IEnumerable<Page>> Overlays;
        /// <summary>Where dialogs and Print write; null: the console.</summary>
        public static TextWriter Output;

        internal static void Write(string line) => (Output ?? Console.Out).WriteLine(line);

        /// <summary>Installs the platform services, device info and system resources; once per process.</summary>
        public static void Init()
        {
            if (_init) return;
            _init = true;
            Device.PlatformServices = new Services();
            Device.Info = new Info();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Resources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (p, a) =>
            {
                bool ok = false;
                if (a.Accept != null && Answers.Count > 0)
                {
                    var answer = Answers.Dequeue();
                    ok = answer is bool b ? b : Equals(answer, a.Accept);
                }
                Ask("alert", a.Title, a.Message, ok ? a.Accept : a.Cancel, a.Accept, a.Cancel);
                a.SetResult(ok);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (p, a) =>
            {
                var text = Answers.Count > 0 ? Answers.Dequeue() as string : null;
                if (text != null && a.MaxLength >= 0 && text.Length > a.MaxLength) text = text.Substring(0, a.MaxLength);
                Ask("prompt", a.Title, a.Message, text, a.Accept, a.Cancel);
                a.SetResult(text);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (p, a) =>
            {
                var choice = Answers.Count > 0 ? Answers.Dequeue() as string : a.Cancel;
                Ask("sheet", a.Title, null, choice, a.Buttons.Concat(new[] { a.Destruction, a.Cancel }).ToArray());
                a.SetResult(choice);
            });
        }

        static void Ask(string kind, string title, string message, string answer, params string[] buttons)
        {
            var q = new Question { Kind = kind, Title = title, Message = message, Answer = answer, Buttons = buttons };
            Questions.Add(q);
            Write(q.ToString());
        }

        /// <summary>Does what the device does with a loaded app: makes it current, sends its
        /// start, shows MainPage and from then on follows its pages.</summary>
        public static void Start(Application app)
        {
            Init();
            Application.Current = _app = app;
            _shown = new List<Page>();
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Refresh(); };
            app.ModalPushed += (s, e) => Refresh();
            app.ModalPopped += (s, e) => Refresh();
            app.SendStart();
            Refresh();
        }

        static Application App => _app ?? Application.Current;
        static Page Root => App == null ? null : App.NavigationProxy.ModalStack.LastOrDefault() ?? App.MainPage;

        /// <summary>The page the user sees: the top popup, else the leaf of the top modal page
        /// or MainPage through flyout details, navigation and tabs.</summary>
        public static Page CurrentPage => Overlays?.Invoke()?.LastOrDefault() ?? Leaf(Root);

        static Page Leaf(Page p)
        {
            while (true)
            {
                var next = p is FlyoutPage f ? f.Detail : (p as IPageContainer<Page>)?.CurrentPage;
                if (next == null) return p;
                p = next;
            }
        }

        // The pages on screen, outermost first: a flyout page shows its flyout (the menu's
        // renderer stays attached on Android) and its detail.
        static void OnScreen(Page p, List<Page> list)
        {
            if (p == null) return;
            list.Add(p);
            if (p is FlyoutPage f) { OnScreen(f.Flyout, list); OnScreen(f.Detail, list); }
            else OnScreen((p as IPageContainer<Page>)?.CurrentPage, list);
        }

        // Sends Disappearing to the pages that left the screen (innermost first), then
        // Appearing to those that came (outermost first). A page's own handlers may navigate
        // again; what they change is settled by the nested call.
        static void Refresh()
        {
            var now = new List<Page>();
            OnScreen(Root, now);
            var old = _shown;
            _shown = now;
            for (int i = old.Count - 1; i >= 0; i--)
                if (!now.Contains(old[i])) old[i].SendDisappearing();
            foreach (var p in now)
            {
                if (_shown != now && !_shown.Contains(p)) continue;
                if ((p is FlyoutPage || p is IPageContainer<Page>) && !Hooked.TryGetValue(p, out _))
                {
                    Hooked.Add(p, null);
                    p.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == "CurrentPage" || e.PropertyName == "Detail" || e.PropertyName == "Flyout") Refresh();
                    };
                }
                p.IsPlatformEnabled = true;
                p.SendAppearing();
            }
        }
    }
}
