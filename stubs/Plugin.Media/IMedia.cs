// Stand-in for Plugin.Media (not served here): taking or choosing a photo gives the file the user took or
// chose, or null when the user cancelled.
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync();
    }

    /// <summary>
    /// Holds no options here, unlike the plugin's.
    /// </summary>
    public class StoreCameraMediaOptions
    {
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
