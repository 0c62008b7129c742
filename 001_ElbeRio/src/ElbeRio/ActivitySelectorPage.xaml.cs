/*
 * Lets the user pick an activity from a list and stores it either as the current tracked activity
 * or as the current input activity, then returns to the previous page. The constructor flag
 * decides both which list is shown and which slot a tapped item fills. In the normal mode, a
 * running tracking session must be stopped before the activity changes, and the user confirms this
 * first.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelroVik;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivitySelectorPage : ContentPage
    {
        bool _isInputActivity;
        public ActivitySelectorPage(bool isInputActivity = false)
        {
            InitializeComponent();
            BindingContext = CommonState.Activity;
            if(isInputActivity)
            {
                _isInputActivity = true;
                // Only input mode replaces the item source here; otherwise the list keeps whatever
                // source it had after InitializeComponent.
                list.ItemsSource = CommonState.Activity.InputActivities;
            }
        }
        async void list_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is ActivityType activity)
            {
                if (!_isInputActivity)
                {
                    bool ok = true;
                    if (CommonState.IsTrackingOn)
                    {
                        // If the user cancels, ok stays false and the activity is left unchanged,
                        // but the page still closes below.
                        if (await DisplayAlert(Properties.Resources.ActivityChange, Properties.Resources.ActivityInProgressStop, Properties.Resources.OK, Properties.Resources.Cancel))
                        {
                            await CommonState.LocationData.SetTrackingStartedAsync(false, false);
                        }
                        else
                        {
                            ok = false;
                        }
                    }
                    if (ok)
                    {
                        CommonState.LocationData.CurrentActivity = activity;
                        // The chosen id is also saved to settings, and any training interval is
                        // cleared whenever the tracked activity switches.
                        CommonState.Settings.LastActivityId = activity.activityTypeId;
                        CommonState.Account.Training.CurrentInterval = null;
                    }
                } else
                {
                    CommonState.LocationData.CurrentInputActivity = activity;
                }
                // A tapped item that is not an ActivityType skips this, so the page stays open;
                // every activity tap, even a cancelled change, pops it.
                await Navigation.PopAsync();
            }
        }
    }
}
