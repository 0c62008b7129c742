/*
 * A Xamarin.Forms page that edits the shared CommonState.Settings object, which is also its
 * binding context. The constructor fills the pickers, builds the list of distance choices and
 * loads the current values. It then calls UpdateVoicePickers and UpdateVoicePickersVisibility.
 * Picker and switch handlers write each change straight back to CommonState.Settings. Turning on a
 * social service without a registered account opens an OAuthLoginPage, and an "authDone" message
 * from that page pops navigation. OnAppearing refreshes the license and raises a change notice for
 * "IsLicensed".
 */
using System;
using System.Collections.Generic;
using BelroVik;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : ContentPage
	{
        public SettingsPage()
		{
            InitializeComponent();

            foreach (string item in CommonState.Settings.Units)
            {
                unitPicker.Items.Add(item);
            }

            // The order matters: voiceByPicker_SelectedIndexChanged treats index 0 as by time and
            // any other index as by distance.
            voiceByPicker.Items.Add(Properties.Resources.ByTime);
            voiceByPicker.Items.Add(Properties.Resources.ByDistance);
            // Builds 40 choices, 0.25, 0.5, up to 10.0. Each step is a multiple of 0.25, which a
            // double holds exactly, so 10 is reached without drift and included.
            for (double a = 0.25; a <= 10; a += 0.25)
            {
                _distanceValues.Add(a);
            }

            this.BindingContext = CommonState.Settings;

            MessagingCenter.Subscribe<OAuthLoginPage>(this, "authDone", async (sender) => 
            {
                await Navigation.PopAsync();
            });

            // These indexes follow unitPicker_SelectedIndexChanged, which maps 0 to Imperial and
            // any other index to Metric.
            if (CommonState.IsImperial)
            {
                unitPicker.SelectedIndex = 0; // imperial
            }
            else
            {
                unitPicker.SelectedIndex = 1; // metric
            }

            fbSwitch.On = CommonState.Settings.IsFacebookOn;
            twitterSwitch.On = CommonState.Settings.IsShareTwitter;
            voiceTimeDuration.ValueChanged += voiceTimeDuration_ValueChanged;
            UpdateVoicePickers();
            UpdateVoicePickersVisibility();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The two awaits run in sequence, so the store update follows the cloud load.
            await CommonState.License.LoadFromCloudAsync();
            await CommonState.License.UpdateFromStoreAsync();

            // Bindings on IsLicensed re-read the license state that the two calls above refreshed.
            CommonState.Settings.NotifyChanged("IsLicensed");
        }

        private async void twitterSwitch_OnChanged(object sender, ToggledEventArgs e)
        {
            // Returns early when the switch already matches the stored flag, for example when the
            // constructor sets fbSwitch.On or twitterSwitch.On. With no registered account, the
            // flag is left unchanged here and only the login page is pushed.
            if (e.Value == CommonState.Settings.IsShareTwitter) { return; }

            if (e.Value == true)
            {
                if (CommonState.Account.IsTwitterRegistered == false)
                {
                    await Navigation.PushModalAsync(new OAuthLoginPage(SocialServiceType.Twitter));
                }
                else
                {
                    CommonState.Settings.IsShareTwitter = true;
                }
            }
            else
            {
                CommonState.Settings.IsShareTwitter = false;
            }
        }

        private async void fbSwitch_OnChanged(object sender, ToggledEventArgs e)
        {
            if (e.Value == CommonState.Settings.IsFacebookOn) { return; }

            if (e.Value == true)
            {
                if (CommonState.Account.IsFacebookRegistered == false)
                {
                    await Navigation.PushModalAsync(new OAuthLoginPage(SocialServiceType.Facebook));
                }
                else
                {
                    CommonState.Settings.IsFacebookOn = true;
                }
            }
            else
            {
                CommonState.Settings.IsFacebookOn = false;
            }
        }

        private async void cell_Tapped(object sender, EventArgs e)
        {
            // Season-pass holders stay on this page, and everyone else is sent to the store.
            if (CommonState.License.IsActiveSeasonPass == false)
            {
                await Navigation.PushAsync(new StorePage());
            }
        }

        private void voiceTimeDuration_ValueChanged(TimeSpan newValue)
        {
            // Stored in seconds, so a duration of 1:30 becomes 90.
            CommonState.Settings.AnnouncementFreqSec = newValue.TotalSeconds;
        }

        private void UpdateVoicePickers()
        {
            string distanceUnit = CommonState.IsImperial ? "mi" : "km";
            double distance = CommonState.Settings.AnnouncementFreqDistance;
            int idx = 0;
            // Rebuilt on each call so the labels use the current unit, "mi" or "km".
            voiceDistancePicker.Items.Clear();
            for (int b = 0; b < _distanceValues.Count; b++)
            {
                voiceDistancePicker.Items.Add(string.Format("{0:F2} {1}", _distanceValues[b], distanceUnit));
                // Exact double match. A stored 1.5 selects index 5, and a value not in the list
                // leaves idx at 0, which shows 0.25.
                if (distance == _distanceValues[b])
                {
                    idx = b;
                }
            }
            voiceDistancePicker.SelectedIndex = idx;
            voiceTimeDuration.SetDuration(TimeSpan.FromSeconds(CommonState.Settings.AnnouncementFreqSec));
        }

        private void UpdateVoicePickersVisibility()
        {
            if (CommonState.Settings.IsAnnounceByTime)
            {
                voiceByPicker.SelectedIndex = 0;
                voiceDistancePicker.IsVisible = false;
                voiceTimeDuration.IsVisible = true;
            }
            else
            {
                voiceByPicker.SelectedIndex = 1;
                voiceDistancePicker.IsVisible = true;
                voiceTimeDuration.IsVisible = false;
            }
        }

        private void voiceDistancePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means no selection and would make the list lookup throw, so it is
            // skipped.
            if (voiceDistancePicker.SelectedIndex >= 0)
            {
                CommonState.Settings.AnnouncementFreqDistance = _distanceValues[voiceDistancePicker.SelectedIndex];
            }
        }

        private void voiceByPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (voiceByPicker.SelectedIndex == 0)
            {
                CommonState.Settings.IsAnnounceByTime = true;
            }
            else
            {
                CommonState.Settings.IsAnnounceByTime = false;
            }
            UpdateVoicePickersVisibility();
        }

        private void unitPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (unitPicker.SelectedIndex == 0)
            {
                CommonState.Settings.ForceUnits = ForceUnitsEnum.Imperial;
            }
            else
            {
                CommonState.Settings.ForceUnits = ForceUnitsEnum.Metric;
            }
            CommonState.SetUnits();
        }

        async void buy_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new StorePage());
        }

        /// <summary>
        /// Matches voiceDistancePicker item for item by index, and holds the numbers behind its
        /// text labels.
        /// </summary>
        List<double> _distanceValues = new List<double>();
	}
}
