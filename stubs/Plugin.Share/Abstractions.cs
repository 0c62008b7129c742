// Stand-in for Plugin.Share (not served here): what the app hands to the share sheet.
using System.Threading.Tasks;

namespace Plugin.Share.Abstractions
{
    public interface IShare
    {
        Task<bool> Share(ShareMessage message, ShareOptions options = null);
    }

    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }

    public class ShareOptions
    {
        public string ChooserTitle { get; set; }
        public ShareUIActivityType[] ExcludedUIActivityTypes { get; set; }
    }

    /// <summary>
    /// Only Mail here; the plugin lists many activity types.
    /// </summary>
    public enum ShareUIActivityType
    {
        Mail
    }
}
