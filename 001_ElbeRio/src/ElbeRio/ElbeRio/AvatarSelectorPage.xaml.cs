/*
 * Builds a list of avatar choices for a profile and lets the user pick one. The constructor keeps
 * only the built-in avatars whose gender flag matches the profile. If the account is
 * Facebook-registered, it also puts that account's Facebook picture first. A tap writes the chosen
 * image into the shared account profile, broadcasts an "avatarChanged" message and closes the
 * page.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvatarSelectorPage : ContentPage
    {
        /// <summary>
        /// Records whether the page was pushed modally, so the tap handler pops it the same way it
        /// was opened.
        /// </summary>
        bool _isDialog;
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create("Items", typeof(System.Collections.ObjectModel.ObservableCollection<AvatarModel>), typeof(AvatarSelectorPage), null, BindingMode.TwoWay);
        public System.Collections.ObjectModel.ObservableCollection<AvatarModel> Items
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<AvatarModel>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public AvatarSelectorPage(bool isDialog, BelroVik.Profile profile)
        {
            InitializeComponent();
            _isDialog = isDialog;



            var items = new System.Collections.ObjectModel.ObservableCollection<AvatarModel>
            {
                new AvatarModel {Image="/Assets/avatars/avatar_f.png",Name="fw", isFemale=true},
                new AvatarModel {Image="/Assets/avatars/avatar_f_b.png",Name="fb", isFemale=true},
                new AvatarModel {Image="/Assets/avatars/avatar_f_avatar.png",Name="fa", isFemale=true},
                new AvatarModel {Image="/Assets/avatars/avatar_f_shrek.png",Name="fshrek", isFemale=true},
                new AvatarModel {Image="/Assets/avatars/avatar_m.png",Name="mw", isFemale=false},
                  new AvatarModel {Image="/Assets/avatars/avatar_m_b.png",Name="mb", isFemale=false},
                  new AvatarModel {Image="/Assets/avatars/avatar_m_avatar.png",Name="ma", isFemale=false},
                  new AvatarModel {Image="/Assets/avatars/avatar_m_shrek.png",Name="mshrek", isFemale=false}
            };


            // For a profile with isFemale true, the four "f" entries remain and the four "m"
            // entries are dropped.
            Items = new System.Collections.ObjectModel.ObservableCollection<AvatarModel>(items.Where(item => item.isFemale == profile.isFemale));
            if (BelroVik.CommonState.Account.IsFacebookRegistered)
            {
                // Inserted after filtering, at index 0, so it is never removed and shows first;
                // its isFemale keeps the default false.
                Items.Insert(0, new AvatarModel
                {
                    Image = string.Format("http://graph.facebook.com/{0}/picture", BelroVik.CommonState.Account.UserProfile.fbId),
                    Name = "facebook"
                });
            }

            // The collection itself is the binding context, not the page.
            BindingContext = Items;
        }
        async void list_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var item = e.Item as AvatarModel;

            if (item != null)
            {
                // The profile is updated before the message is sent, so subscribers read the new
                // imageUrl.
                BelroVik.CommonState.Account.UserProfile.imageUrl = item.Image;
                MessagingCenter.Send<AvatarSelectorPage>(this, "avatarChanged");
                if (_isDialog)
                {
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
        }


    }


    public class AvatarModel : BelroVik.ViewModel
    {
        public string Image { get; set; }
        public string Name { get; set; }
        public bool isFemale { get; set; }

        /// <summary>
        /// Computed on every read from Image and isFemale; excluded from data-contract
        /// serialization, so only the stored fields are written.
        /// </summary>
        [IgnoreDataMember]
        public string userImage
        {
            get
            {
                return BelroVik.StorageHelper.GetAvatar(Image, true, isFemale);
            }
            
        }
    }
}
