/*
 * Shows one picture and its comments, with the given IDailyPic as binding context. The picture is
 * made square once the page width is known. New comments are posted through
 * CommonState.Account.Pics, and the comment that comes back is appended locally. Deleting a
 * comment asks the user to confirm first. After each change commentCount is adjusted and the list
 * is pointed at CommentsOnly.
 */
using BelroVik;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentsPage : ContentPage
    {
        IDailyPic _pic;

        bool _isSizeSet;

        public CommentsPage(IDailyPic pic)
        {
            InitializeComponent();

            _pic = pic;

            BindingContext = _pic;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Runs only on the first allocation with a positive width; a width of 360 gives the
            // picture a height of 360.
            if (!_isSizeSet && width > 0)
            {
                picture.HeightRequest = width;

                _isSizeSet = true;
            }

            base.OnSizeAllocated(width, height);

        }
        async void commentText_Completed(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(commentText.Text))
            {
                progressBar.IsRunning = true;

                var comm = commentText.Text;

                // The text was copied into comm first, so the box can be cleared before the await.
                commentText.Text = "";

                var c = await CommonState.Account.Pics.LikeOrCommentAsync(_pic, comm);

                // A null result adds nothing, but the spinner below still stops.
                if (c != null)
                {
                    if (_pic.Comments == null)
                    { _pic.Comments = new System.Collections.ObjectModel.ObservableCollection<DailyPicComments>(); }

                    _pic.Comments.Add(c);

                    _pic.commentCount++;

                    // Reassigned after the add so the list shows CommentsOnly with the new
                    // comment.
                    commentsView.ItemsSource = _pic.CommentsOnly;

                    commentsView.ScrollTo(c, ScrollToPosition.End, false);
                }



                progressBar.IsRunning = false;
            }
        }

        async void friendsView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tapped item that is not an IUser is passed on as null.
            var friend = e.Item as IUser;

            await this.UserClickedAction(friend);
        }

        async void Delete_Tapped(object sender, EventArgs e)
        {
            if (sender is Image i)
            {
                if (i.BindingContext is DailyPicComments u)
                {
                    var res = await DisplayAlert(Properties.Resources.Delete,Properties.Resources.zConfirm,Properties.Resources.OK, Properties.Resources.Cancel);

                    if (res)
                    {
                        // The server delete is awaited before the comment is removed from the
                        // local collection.
                        await CommonState.Account.Pics.DeleteCommentAsync(u);

                        if (BindingContext is IDailyPic pic)
                        {
                            if (pic.Comments != null)
                            {
                                pic.Comments.Remove(u);

                                pic.Comments = pic.Comments;
                            }

                            // Clamped at zero, so a count of 0 stays 0 instead of becoming -1.
                            pic.commentCount = pic.commentCount - 1 < 0 ? 0 : pic.commentCount - 1;

                            commentsView.ItemsSource = pic.CommentsOnly;
                        }
                    }
                }
            }
        }
    }
}
