/*
 * An observable collection that carries a key. It is filled once from the given items in their
 * order, and the adds go straight to the inner list, raising no change events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MemoCourses.ViewModels
{
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
