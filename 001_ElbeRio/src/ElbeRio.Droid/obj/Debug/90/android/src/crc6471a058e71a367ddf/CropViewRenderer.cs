/*
 * Replaces a CropView page's content with a native square cropper that shows the page's image
 * bytes. Below the cropper are two buttons. Rotate turns the image a quarter turn per tap.
 * Finished encodes the cropped bitmap as PNG into App.CroppedImage, sets DidCrop and pops the
 * modal page.
 */
using System;

using Android.Runtime;
using Android.Views;
using Xamarin.Forms.Platform.Android;


namespace ElbeRio {
	public class CropViewRenderer : global::Xamarin.Forms.Platform.Android.PageRenderer {

protected override void OnElementChanged (Xamarin.Forms.Platform.Android.ElementChangedEventArgs<global::Xamarin.Forms.Page> e)
{
base.OnElementChanged (e);
var page = this.Element as CropView;
if (page != null)
{
					var cropView = new Com.Theartofdev.Edmodo.Cropper.CropImageView (this.Context);
				    cropView.LayoutParameters = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				                     // The crop frame is locked to a 1:1 square.
				                     cropView.SetAspectRatio(1, 1);
                                  cropView.SetFixedAspectRatio(true);
    
				    // page.Image holds the encoded image bytes and must not be null here.
				    var bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(page.Image, 0,page.Image.Length);
				                   cropView.SetImageBitmap(bitmap);
    
    
                    //Layout with crop view and rotate buttons
				    var layout = new Xamarin.Forms.StackLayout();
				    layout.Children.Add(
				        cropView,
				        null,
				        null
				    );

				    // buttonsLayout is the same stack as layout, so both buttons are stacked under
				    // the crop view.
				    var buttonsLayout = layout;

				    //button to rotate the image
				    var rotateButton = new Xamarin.Forms.Button()
				    {
				        Text = "Rotate",
				        BorderColor = Xamarin.Forms.Color.Transparent,
				        BorderWidth = 0.0,
				        TextColor = Xamarin.Forms.Color.White						
				    };

				    rotateButton.BackgroundColor = AppConstants.AppFrameworkMainColor;
				    //make rotate buttom rotate the image
				    rotateButton.Clicked += (object sender, EventArgs ex) =>
				    {
				        //rotate image 90 dregrees
				        cropView.RotateImage(90);
				    };
				    // Each tap rotates the image a further 90 degrees.
				    buttonsLayout.Children.Add(rotateButton);

				    //button to get the cropped image
				    var finishedButton = new Xamarin.Forms.Button()
				    {
				        Text = "Finished",
				        BorderColor = Xamarin.Forms.Color.Transparent,
				        BorderWidth = 0.0,
				        TextColor = Xamarin.Forms.Color.White
				    };

				    finishedButton.BackgroundColor = AppConstants.AppFrameworkMainColor;

				    finishedButton.Clicked += (object sender, EventArgs ex) =>
				    {
				        //get cropped image
				        var croppedBitmap = cropView.CroppedImage;

				        using (System.IO.MemoryStream croppedStream = new System.IO.MemoryStream())
				        {
				            // The crop is encoded as PNG in memory, and the stream's bytes become
				            // App.CroppedImage.
				            croppedBitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, croppedStream);

				            //convert cropped byte array
				            App.CroppedImage = croppedStream.ToArray();
				        }

				        // DidCrop is set only on this path, and the modal pop is not awaited.
				        page.DidCrop = true;
				        page.Navigation.PopModalAsync();
				    };

				    buttonsLayout.Children.Add(finishedButton);

				    ((CropView) this.Element).Content = buttonsLayout;
}
}
	}
}
