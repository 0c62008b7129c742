/*
 * Shows one sensor's details and charts. The constructor finds the account's SensorDataModel for
 * the given sensor, or creates, adds and saves one. It binds the page to itself, subscribes to
 * "reportRefreshed" and fills the tag picker from the SensorTagsEnum names. OnAppearing loads the
 * latest history, draws, and on first appearance runs one sync through RefreshCommand. UpdateViews
 * picks the visible history list from currentSensorItemType and rebuilds every chart through
 * UpdatePlots. Chart taps cycle the item type, summary-chart taps cycle the chart mode, and the
 * toolbar menu switches sensor logging or auto-updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ElbeRio.Properties;
using BelroVik;
using ColorHelpers = BelroVik.ColorHelpers;
using SensorKitSDK;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Entry = Microcharts.Entry;
using LineMode = Microcharts.LineMode;
using Legend = Microcharts.Legend;
using RadarChart = Microcharts.RadarChart;
using LineChart = Microcharts.LineChart;

namespace ElbeRio
{
    public partial class SensorDetailsPage : TabbedPage
    {
        /// <summary>
        /// Backing fields for the three chart properties; each setter raises OnPropertyChanged so
        /// bound chart views redraw when a new chart object is assigned.
        /// </summary>
        Microcharts.Chart _maxvsavgChart;
        Microcharts.Chart _stressChart;
        Microcharts.Chart _chartData;

        /// <summary>
        /// Chooses which history list and line or bar chart are shown; UpdateViews(true) moves it
        /// Summary to Turn to Jump and back to Summary.
        /// </summary>
        SensorItemTypes currentSensorItemType = SensorItemTypes.Summary;
        /// <summary>
        /// Chooses which pair of values GetMaxVsAvgChart plots; OnSummaryChartTapped steps it
        /// through Scores, GForceTurns, GForceJumps and Stress.
        /// </summary>
        ChartMode currentChartMode = ChartMode.Scores;
        /// <summary>
        /// GetAirChart, GetTurnsChart and GetSummaryChart each append one SensorChart here whenever
        /// they build a chart.
        /// </summary>
        private List<SensorChart> SensorCharts = new List<SensorChart>();

        public Microcharts.Chart MaxVsAvgChart
        {
            get => _maxvsavgChart;
            set
            {
                _maxvsavgChart = value;
                OnPropertyChanged(nameof(MaxVsAvgChart));
            }
        }

        public Microcharts.Chart StressChart
        {
            get => _stressChart;
            set
            {
                _stressChart = value;
                OnPropertyChanged(nameof(StressChart));
            }
        }

        public Microcharts.Chart ChartData
        {
            get => _chartData;
            set
            {
                _chartData = value;
                OnPropertyChanged(nameof(ChartData));
            }
        }

        /// <summary>
        /// Twelve colours between the dark and highlight app colours, computed once in the
        /// constructor.
        /// </summary>
        IEnumerable<Color> gradients;

        public SensorDetailsPage(SensorKitSDK.SensorModel sensor)
        {
            InitializeComponent();
            gradients = VisualHelpers.GetGradients(AppConstants.AppFrameworkDarkColor, AppConstants.AppFrameworkHighlightColor, 12);

            // Matching is by Instance.Id, so a sensor seen before reuses its stored model and
            // later edits, such as the tag, land on the object that gets saved.
            var foundS = BelroVik.CommonState.Account.Sensors.UserSensors.FirstOrDefault(s => s.Instance.Id == sensor.Id);
            if (foundS == null)
            {
                foundS = new SensorDataModel()
                {
                    userId = BelroVik.CommonState.Account.UserProfile.UserIdGuid,
                    Instance = sensor
                };
                BelroVik.CommonState.Account.Sensors.UserSensors.Add(foundS);
                // The save runs on a thread-pool task and the constructor does not wait for it to
                // finish.
                Task.Run(async () => { await (CommonState.Account.Sensors.SaveAsync()); });
            }
            Sensor = foundS;
            Report = Sensor.Report;
            // Binding the page to itself lets the XAML reach ChartData, MaxVsAvgChart,
            // StressChart, IsRefreshing, RefreshCommand, Sensor and Report.
            BindingContext = this;

            // Sensor.Report is read again here rather than reusing the old reference, and
            // UpdateViews is called with next false so the current item type stays as it is.
            MessagingCenter.Subscribe(this, "reportRefreshed", (ReportingModel sender) =>
            {
                Report = Sensor.Report;
                UpdateViews();
            });

            var eNames = Enum.GetNames(typeof(SensorKitSDK.SensorTagsEnum));
            foreach (var name in eNames)
            {
                tagPicker.Items.Add(name);
            }

            // FindIndex returns -1 when the stored tag matches no enum name, which leaves the
            // picker with nothing selected.
            tagPicker.SelectedIndex = eNames.ToList().FindIndex(t => t == Sensor.Instance.Tag);

            UpdateToolbar();
        }

        private void tagPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A negative index means no selection, so nothing is saved; otherwise the index maps
            // back into the same Enum.GetNames order used to fill the picker, so index 2 gives the
            // third name.
            if (tagPicker.SelectedIndex >= 0)
            {
                var selectedTag = Enum.GetNames(typeof(SensorKitSDK.SensorTagsEnum)).ElementAt(tagPicker.SelectedIndex);
                Sensor.Instance.Tag = selectedTag;
                Task.Run(async () => { await (CommonState.Account.Sensors.SaveAsync()); });
            }
        }

        #region Refresh

        /// <summary>
        /// Set on the first appearance and after each completed refresh so OnAppearing starts an
        /// automatic sync only once per page instance.
        /// </summary>
        bool hasRefreshed = false;
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command. IsRefreshing is true only while Sync is
        /// awaited; afterwards the report list is rebound to the synced report's groups, Spotlight
        /// listeners are notified, and the charts are rebuilt.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            await CommonState.Account.Sensors.Sync(Sensor);
            IsRefreshing = false;
            reportView.ItemsSource = Sensor.Report.ItemsGrouped;
            Sensor.Report.NotifyPropertyChanged(nameof(ReportingModel.Spotlight));
            UpdateViews();
            hasRefreshed = true;
        });
        #endregion


        #region Bindable Properties

        /// <summary>
        /// Sensor and Report are stored through GetValue and SetValue, so bindings on them follow
        /// the bindable-property change mechanism rather than the OnPropertyChanged setters above.
        /// </summary>
        public SensorDataModel Sensor
        {
            get => (SensorDataModel)GetValue(SensorProperty);
            set => SetValue(SensorProperty, value);
        }

        public ReportingModel Report
        {
            get => (ReportingModel)GetValue(ReportProperty);
            set => SetValue(ReportProperty, value);
        }
        #endregion

        /// <summary>
        /// History is loaded before UpdateViews(false) so the first draw uses the latest data.
        /// hasRefreshed is set before the command runs, so a second OnAppearing during a slow first
        /// sync does not start another one.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Sensor?.LoadLastHistoryAsync();

            UpdateViews(false);
            if (!hasRefreshed)
            {
                hasRefreshed = true;
                RefreshCommand.Execute(null);
            }
        }

        /// <summary>
        /// The two summary charts are rebuilt on every call; ChartData follows the item type and
        /// becomes null when the chosen history has fewer than three items.
        /// </summary>
        private void UpdatePlots()
        {
            MaxVsAvgChart = GetMaxVsAvgChart();
            StressChart = GetStressChart();
            if (currentSensorItemType == SensorItemTypes.Jump)
            {
                ChartData = GetAirChart();
            }
            else if (currentSensorItemType == SensorItemTypes.Turn)
            {
                ChartData = GetTurnsChart();
            }
            else if (currentSensorItemType == SensorItemTypes.Summary)
            {
                ChartData = GetSummaryChart();
            }
        }

        private void reportView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private void OnChartTapped(object sender, EventArgs e)
        {
            UpdateViews(true);
        }

        /// <summary>
        /// Each tap moves to the next mode and, except when returning to Scores, sets
        /// Report.Spotlight to the item whose PropertyName matches that mode. First throws
        /// InvalidOperationException when no item matches. UpdateViews() then redraws without
        /// changing the item type.
        /// </summary>
        private void OnSummaryChartTapped(object sender, EventArgs e)
        {
            if (currentChartMode == ChartMode.Scores)
            {
                currentChartMode = ChartMode.GForceTurns;
                Report.Spotlight = Report.Items.First(r => r.PropertyName == "TurnGAvg");
            }
            else if (currentChartMode == ChartMode.GForceTurns)
            {
                currentChartMode = ChartMode.GForceJumps;
                Report.Spotlight = Report.Items.First(r => r.PropertyName == "AirGMax");
            }
            else if (currentChartMode == ChartMode.GForceJumps)
            {
                currentChartMode = ChartMode.Stress;
                Report.Spotlight = Report.Items.First(r => r.PropertyName == "stressAvg");
            }
            else if (currentChartMode == ChartMode.Stress)
            {
                currentChartMode = ChartMode.Scores;
            }
            UpdateViews();

        }

        /// <summary>
        /// With next true the item type advances one step before drawing. Each branch shows exactly
        /// one of the three history lists with its own ItemsSource and title, then UpdatePlots
        /// rebuilds the charts for that type.
        /// </summary>
        private void UpdateViews(bool next = false)
        {
            if (next)
            {
                if (currentSensorItemType == SensorItemTypes.Summary)
                {
                    currentSensorItemType = SensorItemTypes.Turn;
                }
                else if (currentSensorItemType == SensorItemTypes.Turn)
                {
                    currentSensorItemType = SensorItemTypes.Jump;
                }
                else if (currentSensorItemType == SensorItemTypes.Jump)
                {
                    currentSensorItemType = SensorItemTypes.Summary;
                }
            }


            if (currentSensorItemType == SensorItemTypes.Turn)
            {
                currentSensorItemType = SensorItemTypes.Turn;
                this.sensorTurnsView.ItemsSource = Sensor.Instance.TurnHistory;
                this.sensorTurnsView.IsVisible = true;
                this.sensorJumpsView.IsVisible = false;
                this.sensorSummaryView.IsVisible = false;
                this.chartTitle.Text = Properties.Resources.Turns;
            }
            else if (currentSensorItemType == SensorItemTypes.Summary)
            {
                currentSensorItemType = SensorItemTypes.Summary;
                this.sensorSummaryView.ItemsSource = Sensor.Instance.SummaryHistory;
                this.sensorSummaryView.IsVisible = true;
                this.sensorTurnsView.IsVisible = false;
                this.sensorJumpsView.IsVisible = false;
                this.chartTitle.Text = Properties.Resources.History;
            }
            else if (currentSensorItemType == SensorItemTypes.Jump)
            {
                currentSensorItemType = SensorItemTypes.Jump;
                this.sensorJumpsView.ItemsSource = Sensor.Instance.AirHistory;
                this.sensorSummaryView.IsVisible = false;
                this.sensorTurnsView.IsVisible = false;
                this.sensorJumpsView.IsVisible = true;
                this.chartTitle.Text = Properties.Resources.Jumps;
            }

            this.UpdatePlots();
        }

        /// <summary>
        /// Runs the same sync as pull-to-refresh.
        /// </summary>
        private void sync_Clicked(object sender, EventArgs e)
        {
            RefreshCommand.Execute(null);
        }

        private void Tag_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The menu item carries the tapped SensorItem in CommandParameter; any other parameter
        /// type is ignored. Nothing is deleted unless the user confirms, and the views are redrawn
        /// afterwards.
        /// </summary>
        async void sensorItem_Delete(object sender, EventArgs e)
        {
            var sender_ = (MenuItem)sender;
            if (sender_.CommandParameter is SensorItem item)
            {
                var result = await this.DisplayAlert(Properties.Resources.Delete, Properties.Resources.zConfirm, Properties.Resources.OK, Properties.Resources.Cancel);
                if (result == true)
                {
                    await Sensor.DeleteAsync(item);

                    UpdateViews();
                }
            }
        }

        /// <summary>
        /// The toolbar is cleared first so repeated calls leave a single overflow item. Choices are
        /// compared in upper case because the buttons were passed upper-cased; Cancel or dismissing
        /// the sheet matches no branch. Logging and auto-updates need a confirmation, while Stop
        /// switches logging off at once.
        /// </summary>
        private async void UpdateToolbar()
        {
            ToolbarItems.Clear();

            var info = new ToolbarItem(Properties.Resources.Settings, "ic_action_core_overflow.png", async () =>
            {
                var result = await this.DisplayActionSheet(Properties.Resources.Menu.ToUpper(), Properties.Resources.Cancel.ToUpper(), null, new string[] { Properties.Resources.AutoUpdates.ToUpper(), Properties.Resources.Logger.ToUpper(), Properties.Resources.Stop.ToUpper() });
                if (result == Properties.Resources.Logger.ToUpper())
                {
                    var confirmed = await this.DisplayAlert(Properties.Resources.Sensor, Properties.Resources.SwitchSensorToLogging, Properties.Resources.Yes, Properties.Resources.Cancel);
                    if (confirmed == true)
                    {
                        await Sensor.Instance.SetLogging(true);
                    }
                }
                else if (result == Properties.Resources.Stop.ToUpper())
                {
                    await Sensor.Instance.SetLogging(false);
                }
                else if (result == Properties.Resources.AutoUpdates.ToUpper())
                {
                    var confirmed = await this.DisplayAlert(Properties.Resources.Sensor, Properties.Resources.SwitchSensorAutoUpdates, Properties.Resources.Yes, Properties.Resources.Cancel);
                    if (confirmed == true)
                    {
                        await Sensor.Instance.SetAutoUpdates(true);
                    }
                };
            }, ToolbarItemOrder.Default, 0);
            ToolbarItems.Add(info);
        }

        /// <summary>
        /// Uses only today's turns, needs at least three of them and keeps the last 30, then draws
        /// min, average and max as a donut. For G-forces 1.2, 2.0 and 3.1 the labels are "1.2G",
        /// "2.1G" and "3.1G". With fewer turns a single light-coloured entry of 100 fills the ring.
        /// </summary>
        private Microcharts.Chart GetGForceChart()
        {
            var modelsToView = Sensor.Instance.TurnHistory?.Where(s => s.timestamp.Date == DateTime.Now.Date);
            var modelsViewCount = modelsToView?.Count() ?? 0;

            if (modelsToView != null && modelsViewCount > 2)
            {
                if (modelsViewCount > 30)
                {
                    modelsToView = modelsToView.TakeLast(30);
                    modelsViewCount = modelsToView.Count();
                }

                var maxGForce = (float)modelsToView.Max(v => v.GForce);
                var minGForce = (float)modelsToView.Min(v => v.GForce);
                var avgGForce = (float)modelsToView.Average(v => v.GForce);
                var entries = new[]
                {
                    new Entry(minGForce)
                    {
                        ValueLabel = $"{minGForce:F1}G",
                        Color = ColorHelpers.Color.AppFrameworkMainColor.ToFormsColor().ToSKColor()
                    },
                    new Entry(avgGForce)
                    {
                        ValueLabel = $"{avgGForce:F1}G",
                        Color = ColorHelpers.Color.AppFrameworkExtraDarkColor.ToFormsColor().ToSKColor()
                    },
                    new Entry(maxGForce)
                    {
                        ValueLabel = $"{maxGForce:F1}G",
                        Color = ColorHelpers.Color.AppFrameworkHighlightColor.ToFormsColor().ToSKColor()
                    },

                };
                var chart = new Microcharts.DonutChart { Entries = entries, LabelTextSize = 24, HoleRadius = 14 };
                return chart;
            }
            else
            {
                var entries = new[]
                {
                    new Entry(100)
                    {
                        Color = ColorHelpers.Color.AppFrameworkLightColor.ToFormsColor().ToSKColor()
                    }};
                var chart = new Microcharts.DonutChart { Entries = entries, LabelTextSize = 24, HoleRadius = 14 };
                return chart;
            }
        }

        /// <summary>
        /// Returns null unless there are at least three jumps. Above 30 only the last 30 are kept,
        /// so 45 jumps give 30 points. Only the first and last points get a value label, so the
        /// line stays readable.
        /// </summary>
        private Microcharts.Chart GetAirChart()
        {
            var airModels = Sensor.Instance.AirHistory;
            var airModelsCount = airModels?.Count() ?? 0;

            if (airModels != null && airModelsCount > 2)
            {
                if (airModelsCount > 30)
                {
                    airModels = airModels.TakeLast(30);
                    airModelsCount = airModels.Count();
                }

                var entries = new List<Entry>();
                for (var a = 0; a < airModelsCount; a++)
                {
                    var airMeters = (float)airModels.ElementAt(a).altitude.ConvertMeters();
                    string label = null;
                    if (a == 0 || a == (airModelsCount - 1))
                    {
                        label = $"{airMeters:F1}";
                    }
                    entries.Add(new Entry(airMeters)
                    {
                        ValueLabel = label,
                        Color = ColorHelpers.Color.AppFrameworkDarkColor.ToFormsColor().ToSKColor()
                    });
                }
                SensorCharts.Add(new SensorChart { ChartData = new LineChart { Entries = entries } });
                return new Microcharts.LineChart { Entries = entries, LineSize = 22f, LineMode = LineMode.Straight, LabelTextSize = 24 };
            }
            return null;
        }

        /// <summary>
        /// Plots the G-force of each turn, at most the last 30, as a straight line. NextColor
        /// advances b by reference, so each entry gets the next colour in its sequence, and only
        /// the end points are labelled.
        /// </summary>
        private Microcharts.Chart GetTurnsChart()
        {
            var tModels = Sensor.Instance.TurnHistory;
            var tModelsCount = tModels?.Count() ?? 0;

            if (tModels != null && tModelsCount > 2)
            {
                if (tModelsCount > 30)
                {
                    tModels = tModels.TakeLast(30);
                    tModelsCount = tModels.Count();
                }

                var entries = new List<Entry>();

                int b = 0;
                for (var a = 0; a < tModelsCount; a++)
                {
                    var turn = tModels.ElementAt(a);
                    var color = VisualHelpers.NextColor(ref b);
                    string label = null;
                    if (a == 0 || a == (tModelsCount - 1))
                    {
                        label = $"{turn.GForce:F1}G";
                    }
                    entries.Add(new Entry((float)turn.GForce)
                    {
                        ValueLabel = label,
                        Color = color
                    });
                }

                SensorCharts.Add(new SensorChart { ChartData =  new LineChart { Entries = entries } });
                return new Microcharts.LineChart { Entries = entries, LineSize = 22f, LineMode = LineMode.Straight, LabelTextSize = 24 };
            }
            return null;
        }

        /// <summary>
        /// Draws one bar per summary from its airgmax value, using the same 3-item minimum, 30-item
        /// cap, colour sequence and end-point labels as the turns chart.
        /// </summary>
        private Microcharts.Chart GetSummaryChart()
        {
            var summaryModels = Sensor.Instance.SummaryHistory;
            var sModelsCount = summaryModels?.Count() ?? 0;

            if (summaryModels != null && sModelsCount > 2)
            {
                if (sModelsCount > 30)
                {
                    summaryModels = summaryModels.TakeLast(30);
                    sModelsCount = summaryModels.Count();
                }

                var entries = new List<Entry>();

                int c = 0;
                for (var s = 0; s < sModelsCount; s++)
                {
                    var summaryModel = summaryModels.ElementAt(s);
                    var color = VisualHelpers.NextColor(ref c);
                    string label = null;
                    if (s == 0 || s == (sModelsCount - 1))
                    {
                        label = $"{summaryModel.airgmax:F1}G";
                    }
                    entries.Add(new Entry((float)summaryModel.airgmax)
                    {
                        ValueLabel = label,
                        Color = color
                    });
                }
                SensorCharts.Add(new SensorChart { ChartData = new Microcharts.BarChart { Entries = entries } });
                return new Microcharts.BarChart { Entries = entries };
            }
            return null;
        }

        /// <summary>
        /// Stress and stressAvg are the starting values, and no branch changes them in Stress mode,
        /// so that mode plots the same pair as Scores. Both values are shown as two bars, the first
        /// in highlight colour and the second in dark, with one decimal.
        /// </summary>
        private Microcharts.Chart GetMaxVsAvgChart()
        {
            float max = (float)Sensor.stress;
            float avg = (float)Sensor.stressAvg;
            if (currentChartMode == ChartMode.Scores)
            {
                max = (float)Sensor.stress;
                avg = (float)Sensor.stressAvg;
            }
            else if (currentChartMode == ChartMode.GForceTurns)
            {
                max = (float)Sensor.TurnGMax;
                avg = (float)Sensor.TurnGAvg;
            }
            else if (currentChartMode == ChartMode.GForceJumps)
            {
                max = (float)Sensor.AirGMax;
                avg = (float)Sensor.AirGAvg;
            }

            var entries = new[]
            {
                    new Entry(max)
                    {
                        ValueLabel = $"{max:F1}",
                        Color = ColorHelpers.Color.AppFrameworkHighlightColor.ToFormsColor().ToSKColor()
                    },
                    new Entry(avg)
                    {
                        ValueLabel = $"{avg:F1}",
                        Color = ColorHelpers.Color.AppFrameworkDarkColor.ToFormsColor().ToSKColor()
                    },
                };
            var chart = new Microcharts.BarChart { Entries = entries, LabelTextSize = 32 };
            return chart;
        }

        /// <summary>
        /// The average stress is shown as a gauge against a fixed 100 entry, labelled as a whole
        /// percentage, so 42.6 reads "43%".
        /// </summary>
        private Microcharts.Chart GetStressChart()
        {
            var avg = (float)Sensor.stressAvg;
            var entries = new[]
            {
                    new Entry(avg)
                    {
                        ValueLabel = $"{avg:F0}%",
                        Color = ColorHelpers.Color.AppFrameworkHighlightColor.ToFormsColor().ToSKColor()
                    },
                    new Entry(100)
                    {
                        ValueLabel = "100%",
                        Color = ColorHelpers.Color.AppFrameworkLightColor.ToFormsColor().ToSKColor()
                    },
                };
            var chart = new GaugeChart { Entries = entries, LabelTextSize = 24, Caption = Properties.Resources.Stress};
            return chart;
        }
    }
}
