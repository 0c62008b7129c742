/*
 * An ObservableCollection with a fixed key; items go straight into the inner Items list, so
 * construction raises no change notifications.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelroVik
{
	public class ObservableGrouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }

        public ObservableGrouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
