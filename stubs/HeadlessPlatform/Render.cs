// Stands in for the Android renderers' drawing: the screen is written as text (title, toolbar,
// tabs, the views' texts, list rows built from their templates, popups on top), which is what
// the start prints and the tests read. Views of other assemblies are read by their properties
// (IsChecked, Text, ItemsSource with ItemTemplate or Columns, Groups).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Headless
{
    public static partial class HeadlessPlatform
    {
        /// <summary>The screen as text.</summary>
        public static string Render()
        {
            var sb = new StringBuilder();
            var tools = new List<ToolbarItem>();
            var above = new StringBuilder();
            var p = Root;
            var title = p?.Title;
            while (p != null && !(p is ContentPage))
            {
                tools.AddRange(p.ToolbarItems);
                if (p is FlyoutPage f)
                {
                    if (f.IsPresented) { above.AppendLine("Menu:"); Content(f.Flyout, above, "  "); }
                    p = f.Detail;
                }
                else if (p is IPageContainer<Page> c)
                {
                    if (p is TabbedPage t)
                        above.AppendLine("Tabs: " + string.Join(" | ", t.Children.Select(x => x == t.CurrentPage ? $"[{x.Title}]" : x.Title)));
                    if (p is NavigationPage) title = c.CurrentPage?.Title;
                    p = c.CurrentPage;
                }
                else break;
            }
            if (p == null) return "(no page)\n";
            tools.AddRange(p.ToolbarItems);
            sb.AppendLine($"== {title ?? p.Title} ==");
            if (tools.Count > 0) sb.AppendLine("Toolbar: " + string.Join(" ", tools.Select(Describe)));
            sb.Append(above);
            Content(p, sb, "");
            foreach (var o in Overlays?.Invoke() ?? Enumerable.Empty<Page>())
            {
                sb.AppendLine($"-- popup {o.GetType().Name} --");
                Content(o, sb, "");
            }
            return sb.ToString();
        }

        /// <summary>Writes Render() to the output.</summary>
        public static void Print() => (Output ?? Console.Out).Write(Render());

        static void Content(Element e, StringBuilder sb, string indent)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            if (IsList(e))
            {
                foreach (var (row, header) in AllRows(e))
                {
                    var parts = new List<string>();
                    Texts(row, parts);
                    sb.AppendLine(indent + (header ? "# " : "- ") + string.Join(" | ", parts));
                }
                return;
            }
            var d = Describe(e);
            if (d != null) { if (d.Length > 0) sb.AppendLine(indent + d); return; }
            foreach (var c in Children(e)) Content(c, sb, indent);
        }

        static void Texts(Element e, List<string> parts)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            var d = Describe(e);
            if (d != null) { if (d.Length > 0) parts.Add(d); return; }
            if (!IsList(e)) foreach (var c in Children(e)) Texts(c, parts);
        }

        static IEnumerable<Element> Children(Element e) =>
            ((IElementController)e).LogicalChildren.Where(c => c is VisualElement || c is Cell);

        // What one view shows, or null for a view that only holds others.
        static string Describe(Element e)
        {
            switch (e)
            {
                case Label l: return l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text ?? "";
                case Button b: return $"[{(string.IsNullOrEmpty(b.Text) ? Img(b.ImageSource) : b.Text)}]";
                case ImageButton ib: return $"[{Img(ib.Source)}]";
                case Image i: return $"<{Img(i.Source)}>";
                case ToolbarItem t: return $"[{(string.IsNullOrEmpty(t.Text) ? Img(t.IconImageSource) : t.Text)}]";
                case Entry x: return Input(x, x.Text, x.Placeholder);
                case SearchBar x: return Input(x, x.Text, x.Placeholder);
                case Switch s: return "Switch: " + (s.IsToggled ? "on" : "off");
                case Picker k: return $"Picker {k.Title}: " + (k.SelectedIndex >= 0 && k.SelectedIndex < k.Items.Count ? k.Items[k.SelectedIndex] : "");
                case ActivityIndicator a: return a.IsRunning ? "(busy)" : "";
                case TextCell tc: return string.Join(" | ", new[] { tc.Text, tc.Detail }.Where(s => !string.IsNullOrEmpty(s)));
            }
            if (Prop(e, "IsChecked") is bool on) return $"[{(on ? "x" : " ")}] {Prop(e, "Text")}".TrimEnd();
            if (Prop(e, "Value") is IConvertible n && !(e is Layout)) return Input(e, n.ToString(null), null);
            if (Prop(e, "Text") is string text) return text;
            return null;
        }

        static string Input(Element e, string text, string placeholder) =>
            $"{e.GetType().Name}: " + (string.IsNullOrEmpty(text) ? $"({placeholder})" : text);

        static string Img(ImageSource s)
        {
            switch (s)
            {
                case FileImageSource f: return f.File;
                case null: return "";
                default: return "image";
            }
        }

        static object Prop(object o, string name) =>
            o?.GetType().GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0)?.GetValue(o);

        static bool IsList(Element e) =>
            e is ListView || !(e is Picker) && Prop(e, "ItemsSource") is IEnumerable && (Prop(e, "ItemTemplate") is DataTemplate || Prop(e, "Columns") is IEnumerable);

        /// <summary>The rows of a list view (ListView: its cells; a view with ItemsSource and
        /// ItemTemplate: a row built from the template for each item, bound to it).</summary>
        public static IList<Element> Rows(View list) => AllRows(list).Where(r => !r.header).Select(r => r.row).ToList();

        static IEnumerable<(Element row, bool header)> AllRows(Element e)
        {
            if (e is ListView lv)
            {
                var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                if (!lv.IsGroupingEnabled) { foreach (var c in items) yield return (c, false); yield break; }
                for (int i = 0; i < items.Count; i++)
                {
                    var g = items.GetGroup(i);
                    yield return (g.HeaderContent, true);
                    foreach (var c in g) yield return (c, false);
                }
                yield break;
            }
            var template = Prop(e, "ItemTemplate") as DataTemplate;
            var columns = (Prop(e, "Columns") as IEnumerable)?.Cast<object>().Select(c => Prop(c, "MappingName") as string).ToList();
            if (template == null && columns != null)
                yield return (new Label { Text = string.Join(" | ", columns) }, true);
            if (template == null && Prop(e, "Groups") is IEnumerable groups)
            {
                foreach (var g in groups)
                {
                    yield return (new Label { Text = (string)Prop(g, "Caption") }, true);
                    foreach (var item in (IEnumerable)Prop(g, "Rows"))
                        yield return (new Label { Text = string.Join(" | ", columns.Select(c => Prop(item, c))) }, false);
                }
                yield break;
            }
            foreach (var item in (IEnumerable)Prop(e, "ItemsSource"))
            {
                if (template == null)
                {
                    yield return (new Label { Text = string.Join(" | ", columns.Select(c => Prop(item, c))) }, false);
                    continue;
                }
                var t = template is DataTemplateSelector s ? s.SelectTemplate(item, e) : template;
                var row = (Element)t.CreateContent();
                row.BindingContext = item;
                row.Parent = e;
                yield return (row, false);
            }
        }

        /// <summary>The first element on screen (popups first, then the page, its toolbar and
        /// list rows) whose text or x:Name is the given one.</summary>
        public static T Find<T>(string textOrName) where T : Element =>
            OnScreenElements().OfType<T>().FirstOrDefault(e => e.StyleId == textOrName || (e is Label l ? Describe(l) : Prop(e, "Text") as string) == textOrName);

        static IEnumerable<Element> OnScreenElements()
        {
            var pages = (Overlays?.Invoke() ?? Enumerable.Empty<Page>()).Reverse().ToList();
            for (var p = Root; p != null; p = p is FlyoutPage f ? f.Detail : (p as IPageContainer<Page>)?.CurrentPage)
            {
                if (p is FlyoutPage fp && fp.IsPresented) pages.Add(fp.Flyout);
                pages.Add(p);
            }
            foreach (var p in pages)
            {
                foreach (var t in p.ToolbarItems) yield return t;
                if (p is ContentPage) foreach (var e in Tree(p)) yield return e;
            }
        }

        static IEnumerable<Element> Tree(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            yield return e;
            var children = IsList(e) ? AllRows(e).Select(r => r.row) : Children(e);
            foreach (var c in children.ToList()) foreach (var x in Tree(c)) yield return x;
        }
    }
}
