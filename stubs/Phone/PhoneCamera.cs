// Stands in for the phone's camera and photo library (Plugin.Media's CrossMedia.Current): the next picture taken
// or chosen is the file that the phone's user named (`photo PATH`); with none named the user cancels (null).
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Phone
{
	public class PhoneCamera : IMedia
	{
		public string NextPhoto { get; set; }

		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
		{
			return Task.FromResult(Next());
		}

		public Task<MediaFile> PickPhotoAsync()
		{
			return Task.FromResult(Next());
		}

		MediaFile Next()
		{
			var path = NextPhoto;
			NextPhoto = null;
			return path == null ? null : new MediaFile(path);
		}
	}
}
