/*
 * Shows the account's sensors as a list with a stress gauge and a per-tag bar chart, and offers
 * refresh, navigation and sensor settings. The page is its own binding context, so bindable and
 * notifying properties here drive the XAML. The constructor picks the connect or sensors panel;
 * OnAppearing requests location permission, loads local sensors when none are present, then fills
 * the list and charts. The refresh command reloads, scans and merges sensors in a fixed order.
 * Each path that changes the shared account sensor state (refresh, appearing, forgetting a sensor)
 * reassigns the list source and rebuilds both charts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SensorKitSDK;
using Microcharts;
using SkiaSharp.Views.Forms;
using Plugin.Permissions.Abstractions;
using Entry = Microcharts.Entry;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorsPage : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// One-way property with a null default; the constructor sets it once from the account's
        /// sensor report.
        /// </summary>
        public static readonly BindableProperty ReportProperty = BindableProperty.Create("Report", typeof(BelroVik.ReportingModel), typeof(SensorsPage), null,
                                                defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty SensorsProperty = BindableProperty.Create("Sensors", typeof(IEnumerable<SensorModel>), typeof(SensorsPage), null,
                                                defaultBindingMode: BindingMode.OneWay);

        private bool hasRefreshed = false;
        
        private bool _isRefreshing = false;
        /// <summary>
        /// Raises change notification on every set, so a refresh indicator bound to it follows the
        /// command's start and end.
        /// </summary>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; OnPropertyChanged("IsRefreshing"); }
        }
        

        public ICommand RefreshCommand
        {
            get
            {
                // A new Command wrapping this lambda is built on every read. The awaits run
                // strictly in order: local load, scan, online update, then merging. The merge
                // comes last because Sensors reads the combined list it produces.
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    

                    await BelroVik.CommonState.Account.Sensors.LoadLocalAsync();
                    await BelroVik.CommonState.Account.Sensors.ScanAsync();
                    await BelroVik.CommonState.Account.Sensors.UpdateOnlineUserSensors();
                    BelroVik.CommonState.Account.Sensors.UpdateCombinedSensorMeasurements();

                    IsRefreshing = false;
                    
                    // Reassigning the source and rebuilding both charts picks up the merged data;
                    // the chart setters raise notifications so bound views redraw.
                    sensorsView.ItemsSource = Sensors;
                    StressChart = GetStressChart();
                    SymmetryChart = GetSymmetryChart();
                    hasRefreshed = true; 
                });
            }
        }

        public BelroVik.ReportingModel Report
        {
            get { return (BelroVik.ReportingModel)GetValue(ReportProperty); }
            set { SetValue(ReportProperty, value); }
        }

        

        /// <summary>
        /// Reads through to account state on every access, with no cache, so checks made after a
        /// load see the new data.
        /// </summary>
        private IEnumerable<SensorKitSDK.ISensorModel> Sensors
        {
            get
            {
                return BelroVik.CommonState.Account.Sensors.CombinedSensors;
            }
        }
        
        
        /// <summary>
        /// True only for a non-null sequence with at least one item; Count() enumerates the
        /// sequence to decide.
        /// </summary>
        public bool SensorsAvailable
        {
            get
            {
                if (Sensors != null && Sensors.Count() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        private Chart _symmetryChart;
        public Chart SymmetryChart
        {
            get { return _symmetryChart; }
            set { _symmetryChart = value; OnPropertyChanged("SymmetryChart"); }
        }

        private Chart _stressChart;
        public Chart StressChart
        {
            get { return _stressChart; }
            set { _stressChart = value; OnPropertyChanged("StressChart"); }
        }
            
        


        /// <summary>
        /// The SDK is initialised before the binding context and Report are set. The list and
        /// charts are not filled here; OnAppearing does that.
        /// </summary>
        public SensorsPage()
        {
            InitializeComponent();
            SensorKit.Instance.Init();

            BindingContext = this;
            Report = BelroVik.CommonState.Account.Sensors.Report;

            // A null or empty sensor list shows the connect panel. Otherwise the sensors panel and
            // the settings toolbar are shown.
            if (Sensors == null || Sensors.Count() == 0)
            {
                connectPanel.IsVisible = true;
                sensorsPanel.IsVisible = false;
            }
            else
            {
                connectPanel.IsVisible = false;
                sensorsPanel.IsVisible = true;

                UpdateToolbar();
                
            }
        }

        /// <summary>
        /// Runs each time the page appears. The permission request is awaited before any loading
        /// starts.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ((App)App.Current).CheckRequestPermission(Permission.Location);

            // Loads locally only when nothing is present, so returning to a page that already has
            // sensors skips the load.
            if (Sensors == null || Sensors.Count() == 0)
            {
                await BelroVik.CommonState.Account.Sensors.LoadLocalAsync();
            }

            // Checked again after the possible load; if the list is still empty, the panels keep
            // their current visibility and no charts are built.
            if (Sensors != null && Sensors.Count() > 0)
            {
                connectPanel.IsVisible = false;
                sensorsPanel.IsVisible = true;

                UpdateToolbar();

                sensorsView.ItemsSource = Sensors;

                StressChart = GetStressChart();
                SymmetryChart = GetSymmetryChart();
                
                
            }

        }

        /// <summary>
        /// List items may be a SensorModel or a wrapper whose Instance is opened instead. Any other
        /// item type is ignored.
        /// </summary>
        private async void sensorsView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is SensorModel)
            {
                await Navigation.PushAsync(new SensorDetailsPage((SensorModel)e.Item));
            }
            else if (e.Item is BelroVik.SensorDataModel)
            {
                await Navigation.PushAsync(new SensorDetailsPage(((BelroVik.SensorDataModel)e.Item).Instance));
            }
        }
        void getSensors_Click(object sender, EventArgs e)
        {
            GoToSensorWebsite();
        }

        void GoToSensorWebsite()
        {
            Device.OpenUri(new Uri("http://sensors.example"));
        }

        /// <summary>
        /// The tapped Grid's binding context must be a SensorInformation with a non-null Url;
        /// otherwise the tap does nothing.
        /// </summary>
        void sensor_Tapped(object sender, EventArgs e)
        {
            var cell = sender as Grid;
            if (cell != null)
            {
                var sensor = cell.BindingContext as SensorInformation;

                if (sensor != null)
                {
                    if (sensor.Url != null)
                    {
                        Device.OpenUri(new Uri(sensor.Url));
                    }

                }

            }
        }

        void promo_Tapped(object sender, EventArgs e)
        {
            GoToSensorWebsite();
        }

        /// <summary>
        /// Clearing first stops repeated calls (constructor and each appearance) from stacking
        /// duplicate toolbar items.
        /// </summary>
        async void UpdateToolbar()
        {
            ToolbarItems.Clear();

            ToolbarItem settings = new ToolbarItem(ElbeRio.Properties.Resources.Settings, "ic_action_core_overflow.png", async () =>
            {
                // The choice is compared against the same upper-cased strings passed to the sheet.
                // Cancel returns the cancel text and dismissing returns null; neither matches a
                // branch, so nothing happens.
                string choice = await DisplayActionSheet(ElbeRio.Properties.Resources.Menu.ToUpper(), ElbeRio.Properties.Resources.Cancel.ToUpper(), null, ElbeRio.Properties.Resources.Team.ToUpper(), ElbeRio.Properties.Resources.AutoUpdates.ToUpper(), ElbeRio.Properties.Resources.Logger.ToUpper(), ElbeRio.Properties.Resources.Stop.ToUpper());

                if (choice == ElbeRio.Properties.Resources.Logger.ToUpper())
                {
                    if (await DisplayAlert(ElbeRio.Properties.Resources.Sensor, ElbeRio.Properties.Resources.SwitchSensorToLogging, ElbeRio.Properties.Resources.Yes, ElbeRio.Properties.Resources.Cancel))
                    {
                        // Only subscribed sensors are changed, one at a time, each awaited before
                        // the next.
                        foreach (var sensor in Sensors)
                        {
                            if (sensor.IsSubscribed)
                            {
                                await sensor.SetLogging(true);
                            }
                        }
                    }
                }
                else if (choice == ElbeRio.Properties.Resources.AutoUpdates.ToUpper())
                {
                    if (await DisplayAlert(ElbeRio.Properties.Resources.Sensor, ElbeRio.Properties.Resources.SwitchSensorAutoUpdates, ElbeRio.Properties.Resources.Yes, ElbeRio.Properties.Resources.Cancel))
                    {
                        foreach (var sensor in Sensors)
                        {
                            if (sensor.IsSubscribed)
                            {
                                await sensor.SetAutoUpdates(true);
                            }
                        }
                    }
                }
                else if (choice == ElbeRio.Properties.Resources.Stop.ToUpper())
                {
                    // Stop turns logging off with no confirmation, unlike the Logger and
                    // AutoUpdates choices, which ask first.
                    foreach (var sensor in Sensors)
                    {
                        if (sensor.IsSubscribed)
                        {
                            await sensor.SetLogging(false);
                        }
                    }
                }
                else if (choice == ElbeRio.Properties.Resources.Team.ToUpper())
                {
                    await Navigation.PushAsync(new TeamPage());
                }

            }, ToolbarItemOrder.Default, 0);
            ToolbarItems.Add(settings);
            
        }

        /// <summary>
        /// Panels are switched before the refresh so the list is visible while it runs. Execute
        /// starts the async lambda and returns without waiting for it.
        /// </summary>
        private void sync_Clicked(object sender, EventArgs e)
        {
            connectPanel.IsVisible = false;
            sensorsPanel.IsVisible = true;

            RefreshCommand.Execute(null);
        }

        private async void team_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TeamPage());
        }

        /// <summary>
        /// Colours the gauge by average stress: above 25 and up to 50 uses the extra-dark colour,
        /// above 50 the highlight, otherwise the dark colour. For example, 30 gives extra-dark, 60
        /// gives highlight and exactly 25 stays dark. A second fixed entry of 100 is added in the
        /// light colour.
        /// </summary>
        Chart GetStressChart()
        {
            
            float stresspercent = (float)BelroVik.CommonState.Account.Sensors.stressAvg;
            SkiaSharp.SKColor medcolor = BelroVik.ColorHelpers.Color.AppFrameworkDarkColor.ToFormsColor().ToSKColor();
            if (stresspercent > 25 && stresspercent <= 50)
            {
                medcolor = BelroVik.ColorHelpers.Color.AppFrameworkExtraDarkColor.ToFormsColor().ToSKColor();
            }
            else if (stresspercent > 50)
            {
                medcolor = BelroVik.ColorHelpers.Color.AppFrameworkHighlightColor.ToFormsColor().ToSKColor();
            }

            var entries = new[]
            {
                new Entry(stresspercent)
                {
                    // F0 rounds to a whole number, so 37.6 shows as "38%".
                    ValueLabel = string.Format("{0:F0}%", stresspercent),

                    
                    Color = medcolor,
                    
                },
                new Entry(100)
                {
                    ValueLabel = "100%",

              
                    Color = BelroVik.ColorHelpers.Color.AppFrameworkLightColor.ToFormsColor().ToSKColor()
                },
            };

            return new GaugeChart() { Entries = entries, LabelTextSize = 24, Caption = ElbeRio.Properties.Resources.Stress };
        }

        private Chart GetSymmetryChart()
        {
            // Only user sensors with a non-empty Tag become bars. With none, the method returns
            // null and SymmetryChart is cleared.
            var sensorswithtags = BelroVik.CommonState.Account.Sensors.UserSensors.Where(s => !string.IsNullOrEmpty(s.Tag));
            if (sensorswithtags != null && sensorswithtags.Count() > 0)
            {
                var entries = new List<Entry>();
                int c = 0;
                // The foreach casts each element to SensorDataModel, so an element of another type
                // would throw here.
                foreach (BelroVik.SensorDataModel sensor in sensorswithtags)
                {
                    // The counter is passed by ref, so each call can update it for the next bar;
                    // the bar and its text share the colour.
                    var color = VisualHelpers.NextColor(ref c);
                    entries.Add(new Entry((float)sensor.stressAvg)
                    {
                        Label = sensor.Tag,

                        Color = color,
                        TextColor = color,
                    });

                }

                return new BarChart() { Entries = entries };
            }
            return null;
        }
        
        
        
        /// <summary>
        /// The sender is a context MenuItem whose binding context is the sensor to delete. After
        /// the awaited delete, the list and both charts are rebuilt from the updated account state.
        /// </summary>
        private async void ForgetSensor_Clicked(object sender, EventArgs e)
        {
            var cmdItem = sender as MenuItem;
            if (cmdItem != null)
            {
                var reading = cmdItem.BindingContext as BelroVik.SensorDataModel;
                if (reading != null)
                {
                    await BelroVik.CommonState.Account.Sensors.Delete(reading);
                    sensorsView.ItemsSource = Sensors;
                    StressChart = GetStressChart();
                    SymmetryChart = GetSymmetryChart();
                }

                
            }
            
        }
        
    }
}
