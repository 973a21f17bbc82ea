using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace MemoCourses.ViewModels
{
    /// <summary>
    /// Groups a source collection for a grouped list view. Items holds the groups in the order of
    /// their first item after sorting; an item removed from the source leaves its group, and an
    /// emptied group leaves Items. Any other change of the source regroups Items in place.
    /// </summary>
    public class ObservableGroupingCollection<K, T>
    {
        readonly ObservableCollection<T> _source;
        IComparer<T> _sortOrder;
        Func<T, K> _groupKey;

        public ObservableCollection<Grouping<K, T>> Items { get; } = new ObservableCollection<Grouping<K, T>>();

        public ObservableGroupingCollection(ObservableCollection<T> source)
        {
            _source = source;
            _source.CollectionChanged += Source_CollectionChanged;
        }

        public void ArrangeItems(IComparer<T> sortOrder, Func<T, K> groupKey)
        {
            _sortOrder = sortOrder;
            _groupKey = groupKey;
            Items.Clear();
            foreach (var g in _source.OrderBy(x => x, sortOrder).GroupBy(groupKey))
                Items.Add(new Grouping<K, T>(g.Key, g));
        }

        void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_groupKey == null)
                return;
            if (e.Action != NotifyCollectionChangedAction.Remove)
            {
                ArrangeItems(_sortOrder, _groupKey);
                return;
            }
            foreach (T item in e.OldItems)
            {
                var group = Items.FirstOrDefault(g => g.Contains(item));
                if (group == null)
                    continue;
                group.Remove(item);
                if (group.Count == 0)
                    Items.Remove(group);
            }
        }
    }
}
