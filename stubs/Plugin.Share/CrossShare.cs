// Stand-in for Plugin.Share (not served here): sharing prints what the app asked to share, as "SHARE: ...".
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static bool IsSupported => true;

        public static IShare Current { get; } = new ConsoleShare();
    }

    internal sealed class ConsoleShare : IShare
    {
        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            var parts = new[] { message.Title, message.Text, message.Url }.Where(p => !string.IsNullOrEmpty(p)).Distinct();
            Console.WriteLine("SHARE: " + string.Join(" ", parts));
            return Task.FromResult(true);
        }
    }
}
