/*
 * Shows an editable copy of the signed-in user's profile and saves it back to the shared account
 * state. The constructor clones the profile, blanks placeholder name and email values, binds the
 * page to the clone and fills the country list. The avatar tap and the country picker write into
 * the clone, and OnAppearing fills the height fields in cm or in feet and inches. SubmitAsync runs
 * ValidateProfile, which also turns the typed height into metres, and then UpdateProfileAsync,
 * which copies the fields onto the shared profile and registers or updates the account. Afterwards
 * it closes the page in a way that depends on how the page was opened.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelroVik;
using Newtonsoft.Json;
using System.Threading.Tasks;
using PCLStorage;
using ElbeRio;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Backs CurrentProfile so the bound clone is held as a bindable value, with a null default
        /// and one-way binding.
        /// </summary>
        public static readonly BindableProperty CurrentProfileProperty = BindableProperty.Create("CurrentProfile", typeof(Profile), typeof(ProfilePage), null, BindingMode.OneWay);

        public Profile CurrentProfile
        {
            get { return GetValue(CurrentProfileProperty) as Profile; }
            set { SetValue(CurrentProfileProperty, value); }
        }

        /// <summary>
        /// Opens the avatar selector when the profile panel is tapped once; it is attached to
        /// profilePanel in the constructor.
        /// </summary>
        public TapGestureRecognizer ProfileTap;

        /// <summary>
        /// Set once in the constructor; _isDialog and _isPopModal choose how SubmitAsync and
        /// Back_Clicked close the page.
        /// </summary>
        bool _isDialog = false;
        bool _isPopModal = false;
        /// <summary>
        /// Set after the first OnAppearing so that later appearances, such as returning from the
        /// avatar selector, keep the height the user has typed.
        /// </summary>
        bool _heightShown = false;

        public ProfilePage(bool isDialog, bool isPopModal = false)
        {
            InitializeComponent();

            _isDialog = isDialog;
            _isPopModal = isPopModal;

            // Edits go to a copy, so the shared profile stays unchanged until UpdateProfileAsync
            // copies the fields back.
            CurrentProfile = CloneProfile();

            // Placeholder or malformed emails are shown as empty. That includes the generated form
            // made from the user's GUID followed by the default email.
            if (string.IsNullOrWhiteSpace(CurrentProfile.email) ||
               !CurrentProfile.email.Contains("@") ||
               !CurrentProfile.email.Contains(".") ||
                CurrentProfile.email.ToLower() == $"{CurrentProfile.UserIdGuid}{BelroVik.AccountModel.DEFAULT_EMAIL.ToLower()}")
            {
                CurrentProfile.email = "";
            }

            if (CurrentProfile.firstName.ToLower() == BelroVik.AccountModel.DEFAULT_USER.ToLower())
            {
                CurrentProfile.firstName = "";
            }

            if (CurrentProfile.lastName.ToLower() == BelroVik.AccountModel.DEFAULT_USER.ToLower())
            {
                CurrentProfile.lastName = "";
            }

            BindingContext = CurrentProfile;

            // The avatar selector changes the shared profile, so only imageUrl is copied into the
            // clone and the other unsaved edits are kept.
            MessagingCenter.Subscribe<AvatarSelectorPage>(this, "avatarChanged", (sender) =>
           {
               CurrentProfile.imageUrl = CommonState.Account.UserProfile.imageUrl;
           });

            ProfileTap = new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // A dialog-style page has no navigation stack to push onto, so the selector
                    // opens modally; otherwise it is pushed.
                    if (_isDialog)
                    {
                        this.Navigation.PushModalAsync(new AvatarSelectorPage(true, CurrentProfile));
                    }
                    else
                    {
                        this.Navigation.PushAsync(new AvatarSelectorPage(false, CurrentProfile));
                    }
                }),
                NumberOfTapsRequired = 1
            };

            profilePanel.GestureRecognizers.Add(ProfileTap);

            this.ToolbarItems.Add(new ToolbarItem(Properties.Resources.Done.ToUpper(),
                "ic_navigation_accept.png", async () =>
                {
                    await SubmitAsync();
                }));

            // Names are added in CountriesModel order, so a picker index is also an index into
            // CountriesModel.Items.
            foreach (BelroVik.country country in CountriesModel.Items)
            {
                countryPicker.Items.Add(country.name);
            }

            // FindIndex gives -1 when no country code matches the profile's state, which leaves
            // the picker with nothing selected.
            countryPicker.SelectedIndex = CountriesModel.Items.ToList().FindIndex(c => c.code == CurrentProfile.state);
        }

        void genderSwitch_Toggled(object sender, ToggledEventArgs e)
        {

        }

        /// <summary>
        /// Nothing is saved unless validation passes. A non-null result from UpdateProfileAsync is
        /// shown in an alert and the page stays open.
        /// </summary>
        async Task SubmitAsync()
        {
            if (await ValidateProfile())
            {
                string exceptionMessage = await UpdateProfileAsync();

                if (exceptionMessage == null)
                {
                    if (_isDialog)
                    {
                        // With _isPopModal the page closes itself; otherwise it sends
                        // "profileDone" so that whichever subscriber showed it can close it.
                        if (_isPopModal)
                        {
                            await Navigation.PopModalAsync();
                        }
                        else
                        {
                            MessagingCenter.Send<ProfilePage>(this, "profileDone");
                        }
                    }
                    else
                    {
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    await DisplayAlert(Properties.Resources.MsgLoginTitle, string.Format(Properties.Resources.MsgLoginAgain, exceptionMessage), Properties.Resources.OK);
                }
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The height label and the extra inches field depend on the imperial setting, and they
            // are refreshed on every appearance.
            string text = $"{Properties.Resources.BodyHeight}, cm";
            if (CommonState.IsImperial)
            {
                text = $"{Properties.Resources.BodyHeight}, ft";
                heightIn.IsVisible = true;
                heightSep.IsVisible = true;
            }

            heightText.Text = text;
            if (!_heightShown && CommonState.IsImperial)
            {
                // Height is stored in metres. For 1.80 m: 1.80 × 3.2808399 ≈ 5.905 ft, so the
                // fields show 5 and 0.905 × 12 ≈ 10.86, which F0 rounds to 11.
                double heightInFeet = CommonState.Account.UserProfile.height * 3.2808399;
                height.Text = $"{Math.Floor(heightInFeet):F0}";
                heightIn.Text = $"{((heightInFeet - Math.Floor(heightInFeet)) * 12f):F0}";
            }
            else if (!_heightShown)
            {
                // For 1.80 m this shows "180".
                height.Text = $"{(CommonState.Account.UserProfile.height * 100):F0}";
            }
            _heightShown = true;

            if (CommonState.IsImperial)
            {
                // In imperial mode each step is one pound given in kilograms, and the maximum is
                // 300 instead of 150.
                weight.Increment = 0.45359237;
                weight.Maximum = 300;
            }
            else
            {
                weight.Increment = 1;
                weight.Maximum = 150;
            }
        }

        Profile CloneProfile()
        {
            // A JSON round trip builds new objects, so the clone shares no references with
            // CommonState.Account.UserProfile.
            var newProf = JsonConvert.DeserializeObject<Profile>(JsonConvert.SerializeObject(CommonState.Account.UserProfile));

            return newProf;
        }

        void countryPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips -1, which is the no-selection state, so the index is never used on
            // CountriesModel.Items out of range.
            if (countryPicker.SelectedIndex >= 0)
            {
                BelroVik.country country = CountriesModel.Items.ElementAt(countryPicker.SelectedIndex);
                CurrentProfile.state = country.code;
            }
        }

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure. It shows an alert,
        /// clears the field that failed and returns false. On success it has also stored the height
        /// in metres on the clone.
        /// </summary>
        async Task<bool> ValidateProfile()
        {
            if (string.IsNullOrWhiteSpace(CurrentProfile.email) ||
                !CurrentProfile.email.Contains("@") ||
                !CurrentProfile.email.Contains(".") ||
                  CurrentProfile.email.ToLower() == BelroVik.AccountModel.DEFAULT_EMAIL.ToLower())
            {
                await DisplayAlert(Properties.Resources.MsgUpdateProfileTitle, Properties.Resources.MsgValidEmail, Properties.Resources.OK);
                CurrentProfile.email = "";
                return false;
            }

            if (string.IsNullOrWhiteSpace(CurrentProfile.firstName) || CurrentProfile.firstName.ToLower() == BelroVik.AccountModel.DEFAULT_USER.ToLower())
            {
                await DisplayAlert(Properties.Resources.MsgUpdateProfileTitle, Properties.Resources.FirstName, Properties.Resources.OK);
                CurrentProfile.firstName = "";
                return false;
            }

            if (string.IsNullOrWhiteSpace(CurrentProfile.lastName) || CurrentProfile.lastName.ToLower() == BelroVik.AccountModel.DEFAULT_USER.ToLower())
            {
                await DisplayAlert(Properties.Resources.MsgUpdateProfileTitle, Properties.Resources.LastName, Properties.Resources.OK);
                CurrentProfile.lastName = "";
                return false;
            }

            // A weight of zero is treated as not entered.
            if (CurrentProfile.weight == 0)
            {
                await DisplayAlert(Properties.Resources.MsgUpdateProfileTitle, Properties.Resources.MsgWeight, Properties.Resources.OK);
                return false;
            }

            // A blank, non-numeric or zero height value goes to the alert in the else branch.
            if (!string.IsNullOrWhiteSpace(height.Text) && double.TryParse(height.Text, out double heightValue) && heightValue != 0)
            {
                if (CommonState.IsImperial)
                {
                    double heightInch;
                    // An empty inches field counts as 0 inches; text in it that does not parse
                    // fails validation.
                    if (string.IsNullOrEmpty(heightIn.Text))
                    {
                        heightInch = 0;
                    }
                    else if (!double.TryParse(heightIn.Text, out heightInch))
                    {
                        await DisplayAlert(Properties.Resources.MsgUpdateProfileTitle, Properties.Resources.MsgHeight, Properties.Resources.OK);
                        height.Text = "";
                        heightIn.Text = "";
                        return false;
                    }

                    // For 5 ft 11 in: (5 × 12 + 11) × 0.0254 = 1.8034 m.
                    CurrentProfile.height = (heightValue * 12 + heightInch) * 0.0254;
                }
                else
                {
                    // For 180 cm: 180 × 0.01 = 1.8 m.
                    CurrentProfile.height = heightValue * 0.01;
                }
            }
            else
            {
                await DisplayAlert(Properties.Resources.MsgUpdateProfileTitle, Properties.Resources.MsgHeight, Properties.Resources.OK);
                height.Text = "";
                return false;
            }

            // A password must have at least 4 characters and must match the confirmation field.
            if (string.IsNullOrWhiteSpace(password.Text) || password.Text.Length < 4)
            {
                await DisplayAlert(Properties.Resources.MsgUpdateProfileTitle, Properties.Resources.MsgPassword, Properties.Resources.OK);
                password.Text = "";
                return false;
            }

            if (password.Text != confirmPassword.Text)
            {
                await DisplayAlert(Properties.Resources.MsgUpdateProfileTitle, Properties.Resources.MsgPasswordsDontMatch, Properties.Resources.OK);
                confirmPassword.Text = "";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the page the same way a successful submit does, but saves nothing.
        /// </summary>
        async void Back_Clicked(object sender, EventArgs e)
        {
            if (_isDialog)
            {
                if (_isPopModal)
                {
                    await Navigation.PopModalAsync();
                }
                else
                {
                    MessagingCenter.Send<ProfilePage>(this, "profileDone");
                }
            }
            else
            {
                await Navigation.PopAsync();
            }
        }

        async void Submit_Clicked(object sender, EventArgs e)
        {
            await SubmitAsync();
        }

        /// <summary>
        /// Returns null on success. It returns the server text when that text contains "Email
        /// already exists", and "Invalid" when anything throws. Any other result counts as success.
        /// </summary>
        async Task<string> UpdateProfileAsync()
        {
            try
            {
                if (CommonState.Account.UserProfile != null)
                {
                    // Copies the validated fields from the clone onto the shared profile. The
                    // email is lowercased and the password goes through Encryption.Encrypt into
                    // userCode2.
                    CommonState.Account.UserProfile.firstName = CurrentProfile.firstName;
                    CommonState.Account.UserProfile.lastName = CurrentProfile.lastName;
                    CommonState.Account.UserProfile.name = $"{CurrentProfile.firstName} {CurrentProfile.lastName}";
                    CommonState.Account.UserProfile.email = CurrentProfile.email.ToLower();
                    CommonState.Account.UserProfile.isFemale = CurrentProfile.isFemale;
                    CommonState.Account.UserProfile.userCode2 = Encryption.Encrypt(password.Text);
                    CommonState.Account.UserProfile.weight = CurrentProfile.weight;
                    CommonState.Account.UserProfile.height = CurrentProfile.height;
                    CommonState.Account.UserProfile.state = CurrentProfile.state;
                    CommonState.Account.UserProfile.platform = CommonState.Platform;
                    // Coordinates are updated only when a last position with a coordinate exists;
                    // otherwise the earlier values stay.
                    if (CommonState.LocationData.LastPosition != null && CommonState.LocationData.LastPosition.Coordinate != null)
                    {
                        CommonState.Account.UserProfile.latitude = CommonState.LocationData.LastPosition.Coordinate.Latitude;
                        CommonState.Account.UserProfile.longitude = CommonState.LocationData.LastPosition.Coordinate.Longitude;
                    }

                    // Settings refers to the same profile object as the account, so later changes
                    // to either show up in both.
                    CommonState.Settings.UserProfile = CommonState.Account.UserProfile;

                    string res = null;
                    // An Id of 0 means the profile has no account yet, so it is registered;
                    // otherwise the existing account is updated.
                    if (CommonState.Account.UserProfile.Id == 0)
                    {
                        res = await CommonState.Account.RegisterWinterUserAsync(CommonState.Account.UserProfile);
                    }
                    else
                    {
                        res = await CommonState.Account.UpdateProfileAsync(CommonState.Account.UserProfile);
                    }

                    if (res != null && res.Contains("Email already exists"))
                    {
                        return res;
                    }
                }
            }
            catch (Exception)
            {
                return "Invalid";
            }

            // Runs on the success path only, after the shared profile holds the new values.
            CommonState.Account.OnAccountLoaded();

            return null;
        }
    }
}
