using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelroVik;
using System.Collections.ObjectModel;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotosView : ContentView
    {
        private bool _isLoaded;
        private bool _isLoading;
        /// <summary>
        /// Guards the page loads started from listView_ItemAppearing so that only one
        /// LoadMoreItemsAsync runs at a time from scrolling; it is cleared after the load and in
        /// the catch, so a failed load does not block later ones.
        /// </summary>
        private bool _isPicLoading;
        /// <summary>
        /// Starts at 200 and is replaced by the first positive width that OnSizeAllocated sees.
        /// </summary>
        private double _imageHeight = 200;
        /// <summary>
        /// Once set, later size changes such as a rotation leave the row height and _imageHeight as
        /// they were.
        /// </summary>
        private bool _isSizeSet;
        /// <summary>
        /// Keeps comment-loading passes from overlapping: a call made while a pass runs returns at
        /// once, and the running pass checks afterwards whether Items was replaced.
        /// </summary>
        private bool _isLoadingMissingComments;

        // Items
        public static readonly BindableProperty ItemsProperty =
           BindableProperty.Create("Items", typeof(ObservableCollection<IDailyPic>), typeof(PhotosView), null, BindingMode.TwoWay);

        /// <summary>
        /// Holds the rows the list shows. It is always replaced by a new collection built from Pics
        /// or Tags, not changed in place.
        /// </summary>
        public ObservableCollection<IDailyPic> Items
        {
            get  { return (ObservableCollection<IDailyPic>)GetValue(ItemsProperty); }
            set  { SetValue(ItemsProperty, value); }
        }

        // Pics
        public static readonly BindableProperty PicsProperty =
           BindableProperty.Create("Pics", typeof(Microsoft.WindowsAzure.MobileServices.MobileServiceCollection<DailyPics, DailyPics>), typeof(PhotosView), null, BindingMode.TwoWay);

        public Microsoft.WindowsAzure.MobileServices.MobileServiceCollection<DailyPics, DailyPics> Pics
        {
            get { return (Microsoft.WindowsAzure.MobileServices.MobileServiceCollection<DailyPics, DailyPics>)GetValue(PicsProperty); }
            // Only an assignment through this CLR property runs the extra steps. A binding that
            // sets PicsProperty through SetValue stores the value and skips them. A non-null value
            // becomes the binding context, its current entries are copied into a new Items, and a
            // comment pass starts without being awaited.
            set { SetValue(PicsProperty, value); if (Pics != null)
                {
                    this.BindingContext = Pics;
                    var items = new ObservableCollection<IDailyPic>(Pics.AsEnumerable());
                    Items = items;
                    LoadMissingCommentsAsync();


                }
            }
        }

        // Tags
        public static readonly BindableProperty TagsProperty =
           BindableProperty.Create("Tags", typeof(Microsoft.WindowsAzure.MobileServices.MobileServiceCollection<DailyPicTags, DailyPicTags>), typeof(PhotosView), null, BindingMode.TwoWay);

        public Microsoft.WindowsAzure.MobileServices.MobileServiceCollection<DailyPicTags, DailyPicTags> Tags
        {
            get { return (Microsoft.WindowsAzure.MobileServices.MobileServiceCollection<DailyPicTags, DailyPicTags>)GetValue(TagsProperty); }
            // Works the same way as the Pics setter, but for the tag collection.
            set { SetValue(TagsProperty, value);
                if (Tags != null)
                {
                    this.BindingContext = Tags;
                    var items = new ObservableCollection<IDailyPic>(Tags.AsEnumerable());
                    Items = items;
                    LoadMissingCommentsAsync();
                }
            }
        }

        // TagSummary
        public static readonly BindableProperty TagSummaryProperty =
           BindableProperty.Create("TagSummary", typeof(Microsoft.WindowsAzure.MobileServices.MobileServiceCollection<DailyPicTagSummary, DailyPicTagSummary>), typeof(PhotosView), null, BindingMode.TwoWay);

        /// <summary>
        /// Only stored; nothing in this class reads it.
        /// </summary>
        public Microsoft.WindowsAzure.MobileServices.MobileServiceCollection<DailyPicTagSummary, DailyPicTagSummary> TagSummary
        {
            get { return (Microsoft.WindowsAzure.MobileServices.MobileServiceCollection<DailyPicTagSummary, DailyPicTagSummary>)GetValue(TagSummaryProperty); }
            set { SetValue(TagSummaryProperty, value); }
        }

        public PhotosView()
        {
            InitializeComponent();
		}

        /// <summary>
        /// On pull-to-refresh, the next page of Pics is loaded if Pics has more. Otherwise the next
        /// page of Tags is loaded. Pics wins whenever both have more, and nothing loads when
        /// neither does.
        /// </summary>
        private async void listView_Refreshing(object sender, EventArgs e)
        {
            try
            {
                if (Pics != null && Pics.HasMoreItems)
                {
                    var count = Pics.Count;
                    await Pics.LoadMoreItemsAsync();
                    // Rebuilds Items from the whole collection, including the new page, so the
                    // list receives a fresh collection.
                    var items = new ObservableCollection<IDailyPic>(Pics.AsEnumerable());
                    Items = items;
                    LoadMissingCommentsAsync();
                }
                else if (Tags != null && Tags.HasMoreItems)
                {
                    var count = Tags.Count;
                    await Tags.LoadMoreItemsAsync();
                    var items = new ObservableCollection<IDailyPic>(Tags.AsEnumerable());
                    Items = items;
                    LoadMissingCommentsAsync();
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            finally
            {
                // Runs on success, on failure and when nothing was loaded, so the refresh
                // indicator always stops.
                listView.EndRefresh();
            }
        }

        /// <summary>
        /// Loads the next page when the row that appears is the last entry loaded so far. For
        /// example, with Pics.Count at 20, the row at index 19 triggers the load and earlier rows
        /// do not.
        /// </summary>
        private async void listView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                if (!_isPicLoading)
                {
                    var item = e.Item as IDailyPic;
                    if (item != null)
                    {
                        // Pics is checked before Tags, and the item is cast to the matching entry
                        // type for the IndexOf lookup.
                        if (Pics != null && Pics.HasMoreItems && Pics.IndexOf((DailyPics)item) == Pics.Count - 1)
                        {
                            _isPicLoading = true;
                            await Pics.LoadMoreItemsAsync();
                            var items = new ObservableCollection<IDailyPic>(Pics.AsEnumerable());
                            Items = items;
                            LoadMissingCommentsAsync();
                            _isPicLoading = false;
                        }
                        else if (Tags != null && Tags.HasMoreItems && Tags.IndexOf((DailyPicTags)item) == Tags.Count - 1)
                        {
                            _isPicLoading = true;
                            await Tags.LoadMoreItemsAsync();
                            var items = new ObservableCollection<IDailyPic>(Tags.AsEnumerable());
                            Items = items;
                            LoadMissingCommentsAsync();
                            _isPicLoading = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _isPicLoading = false;
                Logger.WriteLine(ex);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            try
            {
                if (!_isSizeSet && width > 0)
                {
                    // For a 360-wide view, _imageHeight becomes 360 and RowHeight becomes 460,
                    // leaving 100 units below a square image area.
                    _imageHeight = width;
                    _isSizeSet = true;
                    listView.RowHeight = (int)width + 100;
                }
                base.OnSizeAllocated(width, height);
            }
            catch { }
        }

        /// <summary>
        /// Walks the items in order and awaits each load before the next. Only pics that have likes
        /// or comments but no loaded Comments collection are fetched. Pics with both counts at
        /// zero, or with Comments already present, are skipped.
        /// </summary>
        public async Task LoadMissingCommentsAsync()
        {
            try
            {
                if (!_isLoadingMissingComments && Items != null && Items.Count() > 0)
                {
                    _isLoadingMissingComments = true;

                    // Takes a local reference so that a replacement of Items during the awaits
                    // neither changes the loop nor goes unnoticed by the comparison below.
                    var items = Items;
                    foreach (var pic in items)
                    {
                        if (pic.likeCount > 0 || pic.commentCount > 0)
                        {
                            if (pic.Comments == null)
                            {
                                await pic.LoadCommentsAsync();
                            }
                        }
                    }

                    // Cleared before the recheck so that the recursive call is allowed to start
                    // its own pass.
                    _isLoadingMissingComments = false;

                    // Items set while this pass ran (more pics loaded) get theirs now
                    if (items != Items)
                        await LoadMissingCommentsAsync();
                }
            }
            catch (Exception ex)
            {
                // After a failure, pics later in that pass stay unloaded until the next call,
                // which the flag reset here allows.
                _isLoadingMissingComments = false;
                Logger.WriteLine(ex);
            }
        }


        /// <summary>
        /// The menu item's binding context is the row's pic. A context that is not an IDailyPic
        /// reaches UpdateLikesAsync as null, which does nothing.
        /// </summary>
        private async void Like_Clicked(object sender, EventArgs e)
        {
            var menu = sender as MenuItem;

            if (menu != null)
            {
                try
                {
                    await UpdateLikesAsync(menu.BindingContext as IDailyPic);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex);
                }
            }
        }


        /// <summary>
        /// Opens the likes page for the row's pic.
        /// </summary>
        private void More_Clicked(object sender, EventArgs e)
        {
            var menu = sender as MenuItem;

            if (menu != null)
            {
                var pic = menu.BindingContext as IDailyPic;
                Navigation.PushAsync(new LikesPage(pic));
            }
        }

        private async void Likes_Tapped(object sender, EventArgs e)
        {
            var label = sender as Label;

            if (label != null)
            {
                var pic = label.BindingContext as IDailyPic;
                await this.Navigation.PushAsync(new LikesPage(pic));
            }
        }

        private async void Comments_Tapped(object sender, EventArgs e)
        {
            var label = sender as Label;

            if (label != null)
            {
                var pic = label.BindingContext as IDailyPic;
                await this.Navigation.PushAsync(new CommentsPage(pic));
            }
        }

        /// <summary>
        /// A double tap on the photo toggles the like, the same as the Like menu item.
        /// </summary>
        private async void Photo_DoubleTapped(object sender, EventArgs e)
        {
            try
            {
                var image = sender as Image;

                if (image != null)
                {
                    var pic = image.BindingContext as IDailyPic;

                    if (pic != null)
                    {
                        await UpdateLikesAsync(pic);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Only DailyPics entries respond to a tap. A pic with a routeId loads that route from the
        /// cloud and opens its details, and nothing opens when the lookup returns null. A pic
        /// without a routeId opens its comments page.
        /// </summary>
        private async void Photo_Tapped(object sender, EventArgs e)
        {
            try
            {
                var image = sender as Image;

                if (image != null)
                {
                    var pic = image.BindingContext as DailyPics;

                    if (pic != null)
                    {
                        if (pic.routeId != null)
                        {
                            var route = await CommonState.Account.Routes.LoadRouteByIdCloudAsync(pic.routeId);
                            if (route != null)
                            {
                                await this.Navigation.PushAsync(new RouteDetailsPage(route));
                            }
                        }
                        else
                        {
                            await this.Navigation.PushAsync(new CommentsPage(pic));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Toggles the current user's like. A like is an entry in Comments with no comment text, so
        /// unliking removes that entry and liking adds the one returned by the service. likeCount
        /// is clamped at zero, so a count of 0 stays 0 after an unlike. When LikeOrCommentAsync
        /// returns null, nothing changes locally.
        /// </summary>
        public static async Task UpdateLikesAsync(IDailyPic pic)
        {
            if (pic != null)
            {
                var like = GetLike(pic);

                if (like != null)
                {
                    await CommonState.Account.Pics.UnlikeAsync(like);
                    if (pic.Comments != null)
                    {
                        pic.Comments.Remove(like);
                        pic.Comments = pic.Comments;
                    }
                    pic.likeCount = (pic.likeCount - 1 < 0) ? 0 : pic.likeCount - 1;
                }
                else
                {
                    // Sends null as the comment, which GetLike relies on to tell likes from
                    // comments.
                    var result = await CommonState.Account.Pics.LikeOrCommentAsync(pic, null);
                    if (result != null)
                    {
                        if (pic.Comments == null)
                        {
                            // Created when no comments were loaded, so the new like becomes the
                            // only known entry.
                            pic.Comments = new ObservableCollection<DailyPicComments>();
                        }
                        pic.Comments.Add(result);
                        pic.likeCount = pic.likeCount + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry by the current user with null comment text for this pic's id. It
        /// returns null whenever Comments is null or empty, so a pic whose comments were never
        /// loaded counts as not liked, and UpdateLikesAsync then adds a like.
        /// </summary>
        private static DailyPicComments GetLike(IDailyPic pic)
        {
            if (pic != null && pic.Comments != null && pic.Comments.Count > 0)
            {
                return pic.Comments.FirstOrDefault(p => p.userId == CommonState.Account.UserProfile.userId && p.comment == null && p.picId == pic.id);
            }
            else
            {
                return null;
            }
        }
    }
}
