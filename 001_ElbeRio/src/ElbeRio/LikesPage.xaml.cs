/*
 * Lists the likes of one picture. The page binds to the picture itself and asks it to load its
 * comments on each appearance. A tapped entry goes to the shared user-click action.
 */
using BelroVik;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LikesPage : ContentPage
    {
        IDailyPic _pic;

        public LikesPage(IDailyPic pic)
        {
            InitializeComponent();

            _pic = pic;

            BindingContext = _pic;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // the likes are the comments without text
            await _pic.LoadCommentsAsync();
        }

        async void likesView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            await this.UserClickedAction(e.Item as IUser);
        }
    }
}
