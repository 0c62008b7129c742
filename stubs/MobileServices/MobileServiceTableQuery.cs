// Stand-in for Microsoft.WindowsAzure.MobileServices (not served here): runs a query for real on the stored rows.
// The expression trees are compiled and run with LINQ-to-objects over the rows read from the table's JSON file;
// as on the server's SQL, a string method called on a null column gives null/false instead of an error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceTableQuery<T> : IMobileServiceTableQuery<T>
    {
        private readonly Func<IEnumerable<T>, IEnumerable<T>> _apply;
        private readonly MobileServiceClient _client;

        internal MobileServiceTableQuery(MobileServiceClient client, string tableName, Func<IEnumerable<T>, IEnumerable<T>> apply, IDictionary<string, string> parameters)
        {
            _client = client;
            TableName = tableName;
            _apply = apply;
            Parameters = parameters;
        }

        public string TableName { get; private set; }

        public IDictionary<string, string> Parameters { get; private set; }

        private MobileServiceTableQuery<T> Then(Func<IEnumerable<T>, IEnumerable<T>> step)
        {
            var apply = _apply;
            return new MobileServiceTableQuery<T>(_client, TableName, rows => step(apply(rows)), Parameters);
        }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            // Accepts any predicate that compiles and runs it in memory, whereas the real SDK
            // turns it into an OData query and rejects expressions it cannot translate.
            var test = NullSafeStrings.Compile(predicate);
            return Then(rows => rows.Where(test));
        }

        public IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            var key = NullSafeStrings.Compile(keySelector);
            return Then(rows => rows.OrderBy(key));
        }

        public IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            var key = NullSafeStrings.Compile(keySelector);
            return Then(rows => rows.OrderByDescending(key));
        }

        public IMobileServiceTableQuery<T> Skip(int count)
        {
            return Then(rows => rows.Skip(count));
        }

        public IMobileServiceTableQuery<T> Take(int count)
        {
            return Then(rows => rows.Take(count));
        }

        public IMobileServiceTableQuery<T> WithParameters(IDictionary<string, string> parameters)
        {
            var all = new Dictionary<string, string>(Parameters);
            foreach (var p in parameters)
                all[p.Key] = p.Value;
            return new MobileServiceTableQuery<T>(_client, TableName, _apply, all);
        }

        public Task<List<T>> ToListAsync()
        {
            // Reads and filters synchronously, so a failure throws from the call itself rather
            // than faulting the returned task, as the SDK's asynchronous request would.
            return Task.FromResult(_apply(ServerRoutes.Read<T>(TableName, Parameters, _client.CurrentUser?.UserId)).ToList());
        }

        public async Task<IEnumerable<T>> ToEnumerableAsync()
        {
            return await ToListAsync();
        }

        public async Task<MobileServiceCollection<T, T>> ToCollectionAsync(int pageSize = 0)
        {
            var collection = new MobileServiceCollection<T, T>(this, pageSize);
            await collection.LoadMoreItemsAsync();
            return collection;
        }
    }
}
