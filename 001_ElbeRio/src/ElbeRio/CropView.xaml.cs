using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CropView : ContentPage
	{
		Action _onDone;

		public byte[] Image { get; set; }
		public bool DidCrop { get; set; }

		public CropView(byte[] image, Action onDone)
		{
			InitializeComponent();

			Image = image;
			_onDone = onDone;
			picture.Source = ImageSource.FromStream(() => new MemoryStream(Image));
		}

		// The picture as it is is the cropped image; it goes to App.CroppedImage as the platform cropper's result did
		async void Crop_Clicked(object sender, EventArgs e)
		{
			App.CroppedImage = Image;
			DidCrop = true;
			await Navigation.PopModalAsync();
			_onDone?.Invoke();
		}

		async void Cancel_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync();
		}
	}
}
