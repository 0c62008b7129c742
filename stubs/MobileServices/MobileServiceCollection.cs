// Stand-in for Microsoft.WindowsAzure.MobileServices (not served here): a bindable collection filled from a query,
// page by page (pageSize 0: the whole result at once). Each LoadMoreItemsAsync runs the query again on the stored
// rows and appends the rows after those already loaded.
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceCollection<TTable, TCollection> : ObservableCollection<TCollection>
    {
        private readonly IMobileServiceTableQuery<TTable> _query;
        private readonly int _pageSize;
        private int _loaded;

        public MobileServiceCollection(IMobileServiceTableQuery<TTable> query, int pageSize = 0)
        {
            _query = query;
            _pageSize = pageSize;
            HasMoreItems = true;
        }

        public bool HasMoreItems { get; private set; }

        public async Task<int> LoadMoreItemsAsync(int count = 0)
        {
            var take = count > 0 ? count : _pageSize;
            var rows = (await _query.ToListAsync()).Skip(_loaded);
            if (take > 0)
                rows = rows.Take(take);
            var page = rows.ToList();
            foreach (var row in page)
                Add((TCollection)(object)row);
            _loaded += page.Count;
            HasMoreItems = take > 0 && page.Count == take;
            return page.Count;
        }
    }
}
