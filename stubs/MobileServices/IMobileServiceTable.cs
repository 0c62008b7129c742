// Stand-in for Microsoft.WindowsAzure.MobileServices (not served here): a server table (also a query on all its rows).
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public interface IMobileServiceTable<T> : IMobileServiceTableQuery<T>
    {
        string TableName { get; }

        Task InsertAsync(T instance);
        Task<JToken> InsertAsync(JObject instance);
        Task UpdateAsync(T instance);
        Task DeleteAsync(T instance);
        Task<T> LookupAsync(object id);
    }
}
