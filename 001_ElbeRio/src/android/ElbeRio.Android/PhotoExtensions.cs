using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElbeRio
{
    public static class PhotoExtensions
    {
        public static async Task<string> TakePictureAsync(this Page page, Action onDone)
        {
            return await CropPictureAsync(page, await DependencyService.Get<IPhotoProvider>().TakePhotoAsync(), onDone);
        }

        public static async Task<string> LoadPictureAsync(this Page page, Action onDone)
        {
            return await CropPictureAsync(page, await DependencyService.Get<IPhotoProvider>().PickPhotoAsync(), onDone);
        }

        // Opens the crop page on the picture; it leaves the result in App.CroppedImage and calls onDone when cropped.
        static async Task<string> CropPictureAsync(Page page, string filePath, Action onDone)
        {
            if (string.IsNullOrEmpty(filePath))
                return null;

            App.CroppedImage = null;
            await page.Navigation.PushModalAsync(new CropView(File.ReadAllBytes(filePath), onDone));
            return filePath;
        }
    }
}
