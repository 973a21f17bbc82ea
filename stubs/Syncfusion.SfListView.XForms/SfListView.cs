// Stands in for Syncfusion.SfListView.XForms (not served for this build): a list that shows
// ItemsSource through ItemTemplate (the headless host builds one row per item from the template)
// and lets the user reorder rows by dragging. Drag(from, to) is that gesture, for the host and
// tests: when dragging is allowed (DragStartMode not None) and the DragDropController has
// UpdateSource set, the dropped item moves inside the bound collection, as the real control does.
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    [Flags]
    public enum DragStartMode { None = 0, OnHold = 1, OnDragIndicator = 2 }

    public class DragDropController
    {
        public bool UpdateSource { get; set; }
    }

    /// <summary>The handle in a row that starts a drag.</summary>
    public class DragIndicatorView : ContentView
    {
        public SfListView ListView { get; set; }
    }

    public class SfListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView));
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DragDropController DragDropController { get; set; }
        public DragStartMode DragStartMode { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public bool IsScrollBarVisible { get; set; } = true;
        public double ItemSize { get; set; }

        /// <summary>The user drags the row at index <paramref name="from"/> and drops it at
        /// <paramref name="to"/>. False when the list does not let the item move.</summary>
        public bool Drag(int from, int to)
        {
            if (DragStartMode == DragStartMode.None || DragDropController?.UpdateSource != true || !(ItemsSource is IList list)) return false;
            var item = list[from];
            list.RemoveAt(from);
            list.Insert(to, item);
            if (!(list is INotifyCollectionChanged)) OnPropertyChanged(nameof(ItemsSource));
            return true;
        }
    }
}
