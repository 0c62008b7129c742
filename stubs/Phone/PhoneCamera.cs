// Stands in for the phone's camera and photo library (the app's ElbeRio.IPhotoProvider): the next picture taken
// or chosen is the file that the phone's user named (`photo PATH`); with none named the user cancels (null).
using System.Threading.Tasks;
using ElbeRio;

namespace Phone
{
	public class PhoneCamera : IPhotoProvider
	{
		public string NextPhoto { get; set; }

		public Task<string> TakePhotoAsync()
		{
			return Task.FromResult(Next());
		}

		public Task<string> PickPhotoAsync()
		{
			return Task.FromResult(Next());
		}

		string Next()
		{
			var path = NextPhoto;
			NextPhoto = null;
			return path;
		}
	}
}
