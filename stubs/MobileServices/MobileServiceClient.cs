// Stand-in for Microsoft.WindowsAzure.MobileServices (not served here): the client of the app's backend.
// Every table is a JSON file $ELBERIO_HOME/server/<TableName>.json on this machine; no network is used.
namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceClient
    {
        public MobileServiceClient(string applicationUri, string applicationKey = null)
        {
            ApplicationUri = applicationUri;
        }

        public string ApplicationUri { get; private set; }

        // The service's scripts answer as to this user (their own hidden routes).
        public MobileServiceUser CurrentUser { get; set; }

        public IMobileServiceTable<T> GetTable<T>()
        {
            return new MobileServiceTable<T>(this);
        }
    }
}
