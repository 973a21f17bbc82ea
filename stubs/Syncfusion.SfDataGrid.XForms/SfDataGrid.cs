// Stands in for Syncfusion.SfDataGrid.XForms (not served for this build): a grid of ItemsSource
// with the columns, grouping, summary row, selection and swipe settings the history and
// recipients pages set. Groups does the grid's grouping (by the first GroupColumnDescription,
// each group under its caption summary row, the {Sum:format} of each summary column filled in);
// the headless host draws them, and the rows from Columns (MappingName).
// The user's gestures are methods for the host and tests: TapRow (GridTapped, and single selection
// unless SelectionMode is None, with SelectionChanged) and SwipeRow (SwipeEnded, and the
// RightSwipeTemplate view bound to the row, whose buttons the user then taps).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Data;
using Xamarin.Forms;

namespace Syncfusion.Data
{
    public enum SummaryType { DoubleAggregate }
}

namespace Syncfusion.SfDataGrid.XForms
{
    public enum ColumnSizer { None, Star }
    public enum SelectionUnit { Row }

    public class GridColumn
    {
        public string MappingName { get; set; }
        public DataTemplate HeaderTemplate { get; set; }
        public double CellTextSize { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public Thickness Padding { get; set; }
        public string Format { get; set; }
    }
    public class GridTextColumn : GridColumn { }
    public class GridNumericColumn : GridColumn { }

    public class GroupColumnDescription
    {
        public string ColumnName { get; set; }
    }

    public class GridSummaryColumn
    {
        public string Name { get; set; }
        public string MappingName { get; set; }
        public string Format { get; set; }
        public SummaryType SummaryType { get; set; }
    }

    public class GridGroup
    {
        public string Caption { get; set; }
        public List<object> Rows { get; set; }
    }

    public class GridGroupSummaryRow
    {
        public string Title { get; set; }
        public bool ShowSummaryInRow { get; set; }
        public List<GridSummaryColumn> SummaryColumns { get; } = new List<GridSummaryColumn>();
    }

    /// <summary>Decides how selected rows are coloured.</summary>
    public class GridSelectionController
    {
        public GridSelectionController(SfDataGrid dataGrid) { }
        public Color[] SelectionColors { get; set; }
        public virtual Color GetSelectionColor(int rowIndex, object rowData) =>
            SelectionColors?.Length > 0 ? SelectionColors[rowIndex % SelectionColors.Length] : Color.Default;
    }

    public class GridTappedEventArgs : EventArgs
    {
        public GridTappedEventArgs(object rowData) => RowData = rowData;
        public object RowData { get; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public SwipeEndedEventArgs(object rowData) => RowData = rowData;
        public object RowData { get; }
    }

    public class GridSelectionChangedEventArgs : EventArgs
    {
        public GridSelectionChangedEventArgs(IList<object> added, IList<object> removed) { AddedItems = added; RemovedItems = removed; }
        public IList<object> AddedItems { get; }
        public IList<object> RemovedItems { get; }
    }

    public class SfDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object),
            typeof(SfDataGrid), propertyChanged: (b, o, n) => ((SfDataGrid)b)._selected.Clear());

        readonly List<object> _selected = new List<object>();

        public SfDataGrid() => SelectionController = new GridSelectionController(this);

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        public List<GroupColumnDescription> GroupColumnDescriptions { get; } = new List<GroupColumnDescription>();
        public GridGroupSummaryRow CaptionSummaryRow { get; set; }
        public GridSelectionController SelectionController { get; set; }
        public DataTemplate RightSwipeTemplate { get; set; }
        public bool AutoGenerateColumns { get; set; }
        public ColumnSizer ColumnSizer { get; set; }
        public SelectionUnit SelectionUnit { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public bool AllowSorting { get; set; }
        public bool AllowSwiping { get; set; }

        public event EventHandler<GridTappedEventArgs> GridTapped;
        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;

        /// <summary>The rows by group, in the order of their first row, each with its caption.</summary>
        public IEnumerable<GridGroup> Groups => GroupColumnDescriptions.Count == 0 ? null :
            ((IEnumerable)ItemsSource).Cast<object>().GroupBy(r => Value(r, GroupColumnDescriptions[0].ColumnName))
                .Select(g => new GridGroup { Caption = Caption(g.Key, g.ToList()), Rows = g.ToList() }).ToList();

        static object Value(object row, string name) => row.GetType().GetProperty(name)?.GetValue(row);

        string Caption(object key, List<object> rows)
        {
            var caption = (CaptionSummaryRow?.Title ?? "{Key}").Replace("{Key}", key?.ToString());
            foreach (var c in CaptionSummaryRow?.SummaryColumns ?? new List<GridSummaryColumn>())
            {
                var sum = rows.Sum(r => Convert.ToDouble(Value(r, c.MappingName)));
                var format = c.Format?.Trim('{', '}').Split(':');
                caption = caption.Replace("{" + c.Name + "}", format?.Length == 2 && format[0] == "Sum" ? sum.ToString(format[1]) : sum.ToString());
            }
            return caption;
        }

        object Row(int index) => ((IEnumerable)ItemsSource).Cast<object>().ElementAt(index);

        /// <summary>The user taps the row of ItemsSource's item at <paramref name="index"/>.</summary>
        public void TapRow(int index)
        {
            var item = Row(index);
            if (SelectionMode != SelectionMode.None && !_selected.Contains(item))
            {
                var removed = _selected.ToList();
                _selected.Clear();
                _selected.Add(item);
                SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs(new List<object> { item }, removed));
            }
            GridTapped?.Invoke(this, new GridTappedEventArgs(item));
        }

        /// <summary>The user swipes the row of the item at <paramref name="index"/>: returns the
        /// view it uncovers (RightSwipeTemplate bound to the item), null when swiping is off.</summary>
        public View SwipeRow(int index)
        {
            if (!AllowSwiping) return null;
            var item = Row(index);
            var view = RightSwipeTemplate?.CreateContent() as View;
            if (view != null) { view.BindingContext = item; view.Parent = this; }
            SwipeEnded?.Invoke(this, new SwipeEndedEventArgs(item));
            return view;
        }
    }
}
