// Stand-in for Microsoft.WindowsAzure.MobileServices (not served here): a query on a server table.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices
{
    public interface IMobileServiceTableQuery<T>
    {
        // The custom parameters (WithParameters) that the service's own script reads.
        IDictionary<string, string> Parameters { get; }

        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector);
        IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector);
        IMobileServiceTableQuery<T> Skip(int count);
        IMobileServiceTableQuery<T> Take(int count);
        IMobileServiceTableQuery<T> WithParameters(IDictionary<string, string> parameters);

        Task<List<T>> ToListAsync();
        Task<IEnumerable<T>> ToEnumerableAsync();
        Task<MobileServiceCollection<T, T>> ToCollectionAsync(int pageSize = 0);
    }
}
