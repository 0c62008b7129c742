/*
 * Shows one team member's sensor readings as a list of sensor summaries, a gauge of average stress
 * and a bar chart of stress per tagged sensor. The constructor points BindingContext at the page
 * itself, so XAML bindings read the page's own bindable and notifying properties. OnAppearing
 * first awaits the app's location permission check, then fills the list and builds both charts
 * when summaries exist. RefreshCommand repeats that rebuild from whatever SensorData holds at the
 * time. The chart builders log any exception and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microcharts;
using Newtonsoft.Json;
using SensorKitSDK;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using BelroVik;
using SkiaSharp.Views.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Entry = Microcharts.Entry;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamUserSensorsPage : ContentPage
    {
   	/// <summary>
   	/// Defaults to null and to one-way binding; the constructor fills it from the user passed in.
   	/// </summary>
   	public static readonly BindableProperty SensorDataProperty = BindableProperty.Create("SensorData", typeof(UserSensorData), typeof(TeamUserSensorsPage), null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty UserProperty = BindableProperty.Create("User", typeof(UserData), typeof(TeamUserSensorsPage), null, defaultBindingMode: BindingMode.OneWay);


	/// <summary>
	/// Set to true once the refresh command has run and never reset.
	/// </summary>
	bool hasRefreshed = false;

        private bool _isRefreshing = false;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value does not change.
        /// </summary>
        public bool IsRefreshing {
            get { return _isRefreshing; }
            set {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        /// <summary>
        /// Each read of this property creates a new Command. IsRefreshing is set back to false
        /// before the rebuild. When SensorData is null, ItemsSource and both charts become null.
        /// </summary>
        public ICommand RefreshCommand {
            get {
                return new Command(async () => {
            IsRefreshing = true;

            IsRefreshing = false;
            sensorsView.ItemsSource = SensorData?.sensorSummary;
            StressChart = GetStressChart();
            SymmetryChart = GetSymmetryChart();
            hasRefreshed = true;
                });
            }
        }
        /// <summary>
        /// Typed wrapper over SensorDataProperty; values set through bindings also pass through
        /// GetValue here.
        /// </summary>
        public UserSensorData SensorData
        {
            get { return (UserSensorData)GetValue(SensorDataProperty); }
            set { SetValue(SensorDataProperty, value); }
        }

        public UserData User
        {
            get { return (UserData)GetValue(UserProperty); }
            set { SetValue(UserProperty, value); }
        }

        /// <summary>
        /// Backing field; the setter notifies so that a view bound to SymmetryChart redraws when a
        /// new chart is assigned.
        /// </summary>
        Chart _symmetryChart = null;

        /// <summary>
        /// Gets or sets the symmetry chart.
        /// </summary>
        /// <value>The symmetry chart.</value>
        public Chart SymmetryChart
        {
            get { return _symmetryChart; }
            set { _symmetryChart = value; OnPropertyChanged("SymmetryChart"); }
        }
        Chart _stressChart = null;

        /// <summary>
        /// Gets or sets the stress chart.
        /// </summary>
        /// <value>The stress chart.</value>
        public Chart StressChart
        {
            get { return _stressChart; }
            set { _stressChart = value; OnPropertyChanged("StressChart"); }
        }

        /// <summary>
        /// The user argument must not be null, because its sensorData is read directly.
        /// BindingContext is set before User and SensorData, so the bindings receive those values
        /// as they are assigned.
        /// </summary>
        public TeamUserSensorsPage(UserData user)
        {
            InitializeComponent();

            BindingContext = this;

            User = user;
            SensorData = user.sensorData;
        }

        /// <summary>
        /// This is async void, so exceptions from the permission check are not returned to the
        /// caller. When there are no summaries, the list keeps its previous ItemsSource.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ((App)Xamarin.Forms.Application.Current).CheckRequestPermission(Permission.Location);

            if (SensorData?.sensorSummary?.Length > 0)
            {
                sensorsView.ItemsSource = SensorData.sensorSummary;
                StressChart = GetStressChart();
                SymmetryChart = GetSymmetryChart();
            }
        }

        private async void sensorsView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        void getSensors_Click(object sender, EventArgs e)
        {
            GoToSensorWebsite();
        }

        void GoToSensorWebsite()
        {
            Device.OpenUri(new Uri("http://sensorkit.org"));
        }

      /// <summary>
      /// Does something only when the sender is a Grid bound to a SensorInformation whose Url is
      /// not null. A Url that is not a valid absolute URI makes the Uri constructor throw.
      /// </summary>
      void sensor_Tapped(object sender, EventArgs e)
		{
		    Grid grid = sender as Grid;
		    if (grid != null) {
		        SensorInformation info = grid.BindingContext as SensorInformation;
		        if (info != null) {
		            if (info.Url != null) {
		                Device.OpenUri(new Uri(info.Url));
		            }
		        }
		    }
		}

        /// <summary>
        /// Averages stressAvg over all summaries and picks the gauge colour from that average. Up
        /// to 25 uses the dark colour, above 25 up to 50 the extra dark colour, and above 50 the
        /// highlight colour. For example, an average of 40 gives the extra dark colour. The second
        /// entry, fixed at 100, acts as the full-scale reference.
        /// </summary>
        Chart GetStressChart()
        {
            try
            {
                if (SensorData?.sensorSummary?.Count() > 0)
                {
                    float stress = (float)SensorData.sensorSummary.Average(s => s.stressAvg);

                    SkiaSharp.SKColor color = BelroVik.ColorHelpers.Color.AppFrameworkDarkColor.ToFormsColor().ToSKColor();

                    if (stress > 25 && stress <= 50)
                    {
                        color = BelroVik.ColorHelpers.Color.AppFrameworkExtraDarkColor.ToFormsColor().ToSKColor();
                    }
                    else if (stress > 50)
                    {
                        color = BelroVik.ColorHelpers.Color.AppFrameworkHighlightColor.ToFormsColor().ToSKColor();
                    }

                    var entries = new[] {
                        new Entry(stress) {
                            // F0 rounds to a whole number, so an average of 37.6 is shown as
                            // "38%".
                            ValueLabel = $"{stress:F0}%",
                            Color = color
                        },
                        new Entry(100) {
                            ValueLabel = "100%",
                            Color = BelroVik.ColorHelpers.Color.AppFrameworkLightColor.ToFormsColor().ToSKColor()
                        }
                    };
                    return new GaugeChart() { Entries = entries, LabelTextSize = 24, Caption = Properties.Resources.Stress};
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
            return null;
        }

        /// <summary>
        /// Only summaries with a non-empty tag become bars. Returns null when there is no data,
        /// when no summary is tagged, or when an exception is thrown.
        /// </summary>
        Chart GetSymmetryChart()
        {
            try
            {
                if (SensorData?.sensorSummary?.Count() > 0)
                {
                    var sensors = SensorData.sensorSummary.Where(s => !string.IsNullOrEmpty(s.tag));
                    if (sensors != null && sensors.Count() > 0)
                    {
                        var entries = new List<Entry>();
                        int colorCounter = 0;
                        foreach (var s in sensors)
                        {
                            // colorCounter is passed by ref, so NextColor can advance it and give
                            // each bar the next colour in turn.
                            SkiaSharp.SKColor textColor = VisualHelpers.NextColor(ref colorCounter);
                            entries.Add(new Entry((float)s.stressAvg)
                            {
                                Label = s.tag,
                                Color = textColor,
                                TextColor = textColor
                            });
                        }
                        return new BarChart() { Entries = entries };
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
            return null;
        }


        private async void details_Click(object sender, EventArgs e)
        {
        }
    }

}
