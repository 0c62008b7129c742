/*
 * Shows a captured photo with an editable caption and shares it. The constructor keeps the image
 * bytes, route and date. On first appearance the page finds that day's lap summary and replaces
 * the default hashtag caption with a composed message. Sharing builds a DailyPics record, saves
 * the image, uploads it, then pops the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelroVik;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoDetailsPage : ContentPage
    {
        private DateTimeOffset _date = DateTimeOffset.Now;
        private string _message = "#" + CommonState.shortAppName;
        /// <summary>
        /// Set only when a summary is found, so later appearances retry the lookup until one
        /// exists.
        /// </summary>
        bool _isLoaded = false;
        byte[] currentImage;

        private string _filePath;
        private Route _route;

        public LapDailySummary CurrentSummary { get; set; }

        public PhotoDetailsPage(byte[] imgSrc, DateTimeOffset date, string filePath,Route route)
        {
            InitializeComponent();

            currentImage = imgSrc;
            // The factory builds a fresh MemoryStream over the same array each time the source is
            // read.
            view.Source = ImageSource.FromStream(() => new MemoryStream(imgSrc));
            text.Text = _message;
            _filePath = filePath;
            _route = route;
            _date = date;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!_isLoaded)
            {
                // Compares calendar dates only, ignoring time, and takes the first match.
                CurrentSummary = CommonState.Account.LapSummary.Items.FirstOrDefault(l => l.runDate.Date == _date.Date);

                if (CurrentSummary != null)
                {
                    text.Text = await Helpers.ComposeSocialSummaryMessageAsync(CurrentSummary);
                    _isLoaded = true;
                }
            }
        }

        async void share_Click(object sender, EventArgs e)
        {
            try
            {
                progress.IsRunning = true;
                share.IsEnabled = false;

                List<Task> tasks = new List<Task>();
                // Without a summary, resortId is 0. Coordinates come from the route, else the last
                // known location. routeId is kept only for the current user's own route with an
                // id.
                DailyPics pic = new DailyPics()
                {
                    activityTime = _date,
                    fileName = DailyPics.GetFileName(_date, null),
                    resortId = CurrentSummary != null ? CurrentSummary.resortId : 0,
                    userId = CommonState.Account.UserProfile.userId,
                    description = text.Text,
                    latitude =  _route != null? _route.lat : CommonState.LocationData.LastCoordinate.Latitude,
                    longitude = _route != null? _route.lon : CommonState.LocationData.LastCoordinate.Longitude,
                    appId = CommonState.appId,
                    name = CommonState.Account.UserProfile.name,
                    avatar = CommonState.Account.UserProfile.userImage,
                    routeId = (_route != null && _route.id!=null && _route.IsCurrentUser)? _route.id : null
                };
                // The image is saved before its upload task is started.
                await DailyPicsDataModel.SaveImageAsync(currentImage, pic);
                tasks.Add(CommonState.Account.Pics.UploadAsync(pic));

                if (tasks.Count > 0)
                {
                    // Awaits the upload off the UI thread, then returns to the main thread to
                    // navigate.
                    await Task.Run(async () =>
                    {
                        await Task.WhenAll(tasks);
                        Device.BeginInvokeOnMainThread(() => { Navigation.PopAsync(); });
                    });
                }
            }
            catch
            {
                // Controls are restored only on failure so the user can retry; on success they
                // stay disabled while the page closes.
                progress.IsRunning = false;
                share.IsEnabled = true;
            }
        }
    }
}
