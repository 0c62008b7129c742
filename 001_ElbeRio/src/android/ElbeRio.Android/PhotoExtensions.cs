/*
 * Camera and gallery helpers for any page. Each one gets a photo from the media plugin and, if
 * there is one, opens CropView modally on its bytes. The file path is returned right away, before
 * cropping ends; onDone signals when App.CroppedImage holds the result.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace ElbeRio
{
    public static class PhotoExtensions
    {
        public static async Task<string> TakePictureAsync(this Page page, Action onDone)
        {
            return await CropPictureAsync(page, await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()), onDone);
        }

        public static async Task<string> LoadPictureAsync(this Page page, Action onDone)
        {
            return await CropPictureAsync(page, await CrossMedia.Current.PickPhotoAsync(), onDone);
        }

        // Opens the crop page on the picture; it leaves the result in App.CroppedImage and calls onDone when cropped.
        static async Task<string> CropPictureAsync(Page page, MediaFile file, Action onDone)
        {
            // No file came back (the user cancelled), so null is returned and no crop page opens.
            if (file == null)
                return null;

            // Cleared first, so the caller does not read a previous picture's crop.
            App.CroppedImage = null;
            await page.Navigation.PushModalAsync(new CropView(File.ReadAllBytes(file.Path), onDone));
            return file.Path;
        }
    }
}
