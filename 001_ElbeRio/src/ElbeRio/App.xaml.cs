/*
 * Application entry point that picks the first page: the root page when a saved profile is
 * complete, otherwise a login dialog given this app as its login manager. It registers itself as
 * the shared app helper and forwards messages raised through shared state to the Xamarin.Forms
 * MessagingCenter. It also requests runtime permissions and installs or locates data folders
 * through the Android storage helpers. The root page is created once and cached, so ShowMainPage
 * after login reuses it, while Logout swaps in a fresh login dialog.
 */
using System;
using System.Globalization;
using BelroVik;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace ElbeRio
{
    public partial class App : Application, ILoginManager, BelroVik.IAppHelper
    {
        /// <summary>
        /// Cached root page, null until it is created at startup or on the first ShowMainPage call.
        /// </summary>
        Page mainPage;

        public static byte[] CroppedImage;

        public App ()
		{
            if (CommonState.Account.IsSavedProfileComplete)
            {
                MainPage = new RootPage();
                mainPage = MainPage;
            } else
            {
                MainPage = new LoginDialog(this);
            }
            CommonState.AppHelper = this;
            CommonState.MessageSent += OnMessageSent;
        }

        static CultureInfo currentCulture;
        public static CultureInfo CurrentCulture
        {
            get
            {
                if (currentCulture == null)
                {
                    // Built on first read from the platform locale service, then reused for the
                    // life of the app.
                    currentCulture = new CultureInfo(DependencyService.Get<ILocale>().GetCurrent());
                }
                return currentCulture;
            }
        }

        public void ShowMainPage()
        {
            if(mainPage == null)
            {
                mainPage = new RootPage();
            }
            MainPage = mainPage;
        }

        public void Logout()
        {
            MainPage = new LoginDialog(this);
        }

        protected override void OnStart ()
		{
        }

		protected override void OnSleep ()
		{
		}

		protected override void OnResume ()
		{
		}

        public void OnMessageSent(object subscriber, string message)
        {
            // The dynamic cast makes the generic Send take its sender type from the subscriber's
            // runtime type rather than object, so subscribers registered for that concrete type
            // receive the message.
            MessagingCenter.Send((dynamic)subscriber, message);
        }

        public async Task<PermissionStatus?> CheckRequestPermission(Permission permission)
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                // The user is asked only when permission is not already granted, and the answer
                // for that single permission is returned.
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });
                    return results[permission];
                }
                return status;
            } catch(Exception)
            {

            }
            // Any exception from the permission plugin ends here, so null means the status is
            // unknown.
            return null;
        }

        public async Task InstallDataFolderAsync(string folder)
        {
            await StorageHelperAndroid.InstallDataFolderAsync(folder);
            // The flag is stored under a fixed prefix plus the folder name, and only after the
            // install finishes without throwing.
            ApplicationSettings.AppSettings.AddOrUpdateValue(@"InstalledFolder" + folder, true);
        }

        public string GetResourceFolder(string folder)
        {
            return StorageHelperAndroid.GetResourceFolderPath(folder); 
        }
    }
}
