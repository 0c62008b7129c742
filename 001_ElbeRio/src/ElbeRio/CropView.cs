using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElbeRio
{
	// The page the platform's cropper runs on: its result goes to App.CroppedImage, then the page closes and calls onDone.
	public class CropView : ContentPage
	{
		Action _onDone;

		public byte[] Image { get; set; }
		public bool DidCrop { get; set; }

		public CropView(byte[] image, Action onDone)
		{
			Image = image;
			_onDone = onDone;
		}

		// No cropping UI here: the picture as it is is the cropped image, given back after the page has opened
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (DidCrop)
				return;
			await Task.Yield();
			App.CroppedImage = Image;
			DidCrop = true;
			await Navigation.PopModalAsync();
			_onDone?.Invoke();
		}
	}
}
