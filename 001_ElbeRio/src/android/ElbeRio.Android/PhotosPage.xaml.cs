/*
 * Loads the friends' photos and the top tag summaries the first time the page appears, then lets
 * the user page through, search and tap tags to view tagged photos on the photos tab. Taking or
 * choosing a picture stores its file path in _filePath. The Refresh callback then opens a details
 * page with App.CroppedImage and that path.
 */
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Threading.Tasks;
using BelroVik;
using Xamarin.Forms;

namespace ElbeRio
{
    public partial class PhotosPage : TabbedPage
    {
        /// <summary>
        /// One-way bindable property with a null default, so bindings in the page's markup see the
        /// loaded tag collection only once OnAppearing assigns it.
        /// </summary>
        public static readonly BindableProperty TagSummaryProperty =
            BindableProperty.Create("TagSummary", typeof(MobileServiceCollection<DailyPicTagSummary, DailyPicTagSummary>), typeof(PhotosPage), default(MobileServiceCollection<DailyPicTagSummary, DailyPicTagSummary>), BindingMode.OneWay);

        public MobileServiceCollection<DailyPicTagSummary, DailyPicTagSummary> TagSummary
        {
            get { return (MobileServiceCollection<DailyPicTagSummary, DailyPicTagSummary>)GetValue(TagSummaryProperty); }
            set { SetValue(TagSummaryProperty, value); }
        }

        private readonly TaskScheduler _scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        private bool _isLoaded;
        private bool _isLoading;
        private string _filePath;
        private bool _isTagsLoading;

        public PhotosPage()
        {
            this.InitializeComponent();
            // Binding the page to itself lets its markup bind directly to TagSummary.
            this.BindingContext = this;
            UpdateToolbar();
        }

        async void searchTags_TextChanged(object sender, TextChangedEventArgs e)
        {
            var search = searchTags.Text;
            // Empty or whitespace text leaves the previous results in the list instead of clearing
            // it.
            if (!string.IsNullOrWhiteSpace(search))
                tagsView.ItemsSource = await CommonState.Account.Pics.SearchAsync(search);
        }

        async void tagsView_ItemAppearing(object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            // ItemAppearing can fire again while a page is loading, so this flag stops overlapping
            // LoadMoreItemsAsync calls.
            if (!_isTagsLoading)
            {
                var tag = e.Item as DailyPicTagSummary;
                // Loads more only when the last item appears and the service reports more items;
                // with Count 20, the item at index 19 triggers it.
                if (tag != null && this.TagSummary != null && this.TagSummary.HasMoreItems && TagSummary.IndexOf(tag) == TagSummary.Count - 1)
                {
                    _isTagsLoading = true;
                    try
                    {
                        // Load failures are swallowed, and the finally block clears the flag so a
                        // later scroll can retry.
                        await TagSummary.LoadMoreItemsAsync();
                    }
                    catch (Exception)
                    { }
                    finally
                    {
                        _isTagsLoading = false;
                    }
                }
            }
        }

        async void tagsView_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var tag = e.Item as DailyPicTagSummary;
            if (tag != null)
            {
                // Clearing Pics first means the control shows only the tag's photos once Tags is
                // set.
                photosControl.Pics = null;
                photosControl.Tags = await CommonState.Account.Pics.LoadPicsByTag(tag.hashTag);
                photosPage.Title = tag.hashTag.ToLower();
                this.CurrentPage = photosPage;
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // _isLoaded makes this a one-time load, and _isLoading stops a second start if the
            // page reappears while the awaits are still running.
            if (!_isLoaded && !_isLoading)
            {
                _isLoading = true;
                await CommonState.Account.Teams.RefreshAsync();
                photosControl.Pics = await CommonState.Account.Pics.LoadAllFriendsPics();
                TagSummary = await CommonState.Account.Pics.LoadTop();
                _isLoading = false;
                _isLoaded = true;
            }
        }

        void UpdateToolbar()
        {
            this.ToolbarItems.Clear();
            this.ToolbarItems.Add(new ToolbarItem(ElbeRio.Properties.Resources.Settings, "ic_action_core_overflow.png", async () =>
            {
                var result = await DisplayActionSheet(ElbeRio.Properties.Resources.Menu.ToUpper(), ElbeRio.Properties.Resources.Cancel.ToUpper(), null, ElbeRio.Properties.Resources.TakePicture.ToUpper(), ElbeRio.Properties.Resources.PhotoLibrary.ToUpper());

                // The options were passed upper-cased, so the result is compared with the same
                // upper-cased strings. Cancel or dismissing the sheet matches neither, and nothing
                // happens.
                if (result == ElbeRio.Properties.Resources.TakePicture.ToUpper())
                    await DoTakePicture();
                else if (result == ElbeRio.Properties.Resources.PhotoLibrary.ToUpper())
                    await DoBrowsePhotos();
            }));
        }

        async void Refresh()
        {
            try
            {
                // Navigates only when both a cropped image and a file path exist.
                if (App.CroppedImage != null && _filePath != null)
                    await Navigation.PushAsync(new PhotoDetailsPage(App.CroppedImage, DateTimeOffset.Now, _filePath, null));
            }
            catch (Exception)
            { }
        }

        async Task DoTakePicture()
        {
            // Refresh is passed as the callback that opens the details page after the picture is
            // taken.
            _filePath = await PhotoExtensions.TakePictureAsync(this, Refresh);
        }

        async Task DoBrowsePhotos()
        {
            _filePath = await PhotoExtensions.LoadPictureAsync(this, Refresh);
        }

        async void takePicture_Click(object sender, EventArgs e)
        {
            await DoTakePicture();
        }

        async void browsePhotosButton_Click(object sender, EventArgs e)
        {
            await DoBrowsePhotos();
        }
    }
}
