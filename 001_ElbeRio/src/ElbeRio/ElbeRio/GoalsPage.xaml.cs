/*
 * Lets the user edit the shared time goal and shows a toolbar button for the current location
 * activity that opens the activity selector. The picker starts from the stored goal and writes
 * each change back, while the toolbar button is refreshed on construction and on each appearance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalsPage : ContentPage
    {
        private ToolbarItem _activityToolbarItem;
        private BelroVik.ActivityType _currentActivity;
        public GoalsPage()
        {
            InitializeComponent();

            BindingContext = BelroVik.CommonState.Achievements;

            goalDurationPicker.ValueChanged += goalDurationPicker_ValueChanged;

            goalDurationPicker.SetDuration(BelroVik.CommonState.Achievements.CurrentTimeGoal);

            UpdateActivityToolbarItem();
        }

        void goalDurationPicker_ValueChanged(System.TimeSpan newValue)
        {
            BelroVik.CommonState.Achievements.CurrentTimeGoal = newValue;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            UpdateActivityToolbarItem();
        }

        private void UpdateActivityToolbarItem()
        {
            // The button is rebuilt only when an activity exists and differs from the cached one,
            // so returning to the page keeps the existing button.
            if (BelroVik.CommonState.LocationData.CurrentActivity != null && _currentActivity != BelroVik.CommonState.LocationData.CurrentActivity)
            {
                _currentActivity = BelroVik.CommonState.LocationData.CurrentActivity;
                var activityName = _currentActivity.activityName;
                var activityImage = _currentActivity.image;
                try
                {
                    // A localized name keyed by the activity type id is preferred; a null result
                    // or an exception keeps the activity's own name.
                    activityName = Properties.Resources.ResourceManager.GetString("Activity" + _currentActivity.activityTypeId, Properties.Resources.Culture) ?? activityName;
                }
                catch
                {
                }

                // Clearing first leaves exactly one activity button.
                base.ToolbarItems.Clear();
                _activityToolbarItem = new ToolbarItem(activityName, activityImage,  async () =>   
                    {
                        await this.Navigation.PushAsync(new ActivitySelectorPage(false));
                    });

                base.ToolbarItems.Add(_activityToolbarItem);
            }
        }
    }
}
