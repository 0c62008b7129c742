// Stand-in for Microsoft.WindowsAzure.MobileServices (not served here): a server table kept as a JSON file.
// InsertAsync gives the row its id (int: next number; string: a new GUID, as the class's id has it) and
// __createdAt, and writes both back into the object; UpdateAsync/DeleteAsync/LookupAsync find the row by id.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceTable<T> : MobileServiceTableQuery<T>, IMobileServiceTable<T>
    {
        public MobileServiceTable(MobileServiceClient client)
            : base(client, TableStore.TableNameOf(typeof(T)), rows => rows, new Dictionary<string, string>())
        {
        }

        public Task InsertAsync(T instance)
        {
            TableStore.Insert(TableName, instance);
            return Task.CompletedTask;
        }

        public Task<JToken> InsertAsync(JObject instance)
        {
            return Task.FromResult(TableStore.InsertRow(TableName, typeof(T), instance));
        }

        public Task UpdateAsync(T instance)
        {
            TableStore.Update(TableName, instance);
            return Task.CompletedTask;
        }

        public Task DeleteAsync(T instance)
        {
            TableStore.Delete(TableName, instance);
            return Task.CompletedTask;
        }

        public Task<T> LookupAsync(object id)
        {
            return Task.FromResult(TableStore.Lookup<T>(TableName, id));
        }
    }
}
