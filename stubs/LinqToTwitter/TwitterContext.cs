// Stand-in for LinqToTwitter (not served here): posting a status prints it as "TWEET: ..."; nothing is sent.
using System;
using System.Threading.Tasks;

namespace LinqToTwitter
{
    public interface IAuthorizer
    {
        InMemoryCredentialStore CredentialStore { get; set; }
    }

    public class SingleUserAuthorizer : IAuthorizer
    {
        public InMemoryCredentialStore CredentialStore { get; set; }
    }

    public class InMemoryCredentialStore
    {
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string OAuthToken { get; set; }
        public string OAuthTokenSecret { get; set; }
        public string ScreenName { get; set; }
        public ulong UserID { get; set; }
    }

    public class TwitterContext
    {
        private readonly IAuthorizer _authorizer;

        public TwitterContext(IAuthorizer authorizer)
        {
            _authorizer = authorizer;
        }

        /// <summary>
        /// Returns a plain Task, unlike LinqToTwitter's TweetAsync, whose task gives the posted
        /// Status.
        /// </summary>
        public Task TweetAsync(string status)
        {
            var user = _authorizer?.CredentialStore?.ScreenName;
            Console.WriteLine("TWEET: " + (string.IsNullOrEmpty(user) ? "" : "@" + user + " ") + status);
            return Task.CompletedTask;
        }
    }
}
