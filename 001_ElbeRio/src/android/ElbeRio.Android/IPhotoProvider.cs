using System.Threading.Tasks;

namespace ElbeRio
{
    // The device's camera and photo library: each returns the path of the picture the user took or chose, or null.
    public interface IPhotoProvider
    {
        Task<string> TakePhotoAsync();

        Task<string> PickPhotoAsync();
    }
}
