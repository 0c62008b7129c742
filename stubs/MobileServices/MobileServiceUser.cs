// Stand-in for Microsoft.WindowsAzure.MobileServices (not served here): the user that the client calls the service as.
namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceUser
    {
        public MobileServiceUser(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; private set; }
    }
}
