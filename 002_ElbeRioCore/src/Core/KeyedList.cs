/*
 * A List carrying a key, built either from a key and any sequence or from an IGrouping, whose Key
 * and items it copies.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelroVik
{
    public class KeyedList<TKey, TItem> : List<TItem>
    {
        public TKey Key { get; protected set; }

        public KeyedList(TKey key, IEnumerable<TItem> items) : base(items)
        {
            Key = key;
        }

        public KeyedList(IGrouping<TKey, TItem> grouping) : base(grouping)
        {
            Key = grouping.Key;
        }
    }
}
