/*
 * A tabbed page that shows the account's body weight history as a line chart and a report list,
 * and lets the user enter today's weight or delete an entry. The constructor takes the body model,
 * its report and the achievements from CommonState and makes the page its own binding context.
 * OnAppearing reads today's weight in the display unit and runs RefreshCommand, which loads data
 * when needed and redraws the chart. Saving or deleting writes through the model, then rebuilds
 * the chart and resets the list's ItemsSource.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot.Annotations;
using BelroVik;
using Microcharts;
using System.Linq;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BodyMetricsPage : TabbedPage
    {
        public BodyMetricsPage()
        {
            // Must run before anything touches the XAML-named controls (chart, listWeight) that
            // later methods use.
            this.InitializeComponent();
            UpdateToolbar();
            this.Plot = new PlotModel
            {
                Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor(),
                TextColor = OxyColors.White,
            };
            Model = CommonState.Account.Body;
            Report = CommonState.Account.Body.Report;
            Goals = CommonState.Achievements;
            // XAML bindings resolve against this page's own bindable properties, such as Model,
            // Report, Goals, Weight and IsEdit.
            BindingContext = this;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Weight holds today's weight in the user's display unit, rounded to one decimal;
            // saveWeight_Click converts it back to kilograms before storing it.
            Weight = Math.Round(BelroVik.MathHelper.ConvertWeight(Model.Today.weight),1);
            RefreshCommand.Execute(null);
        }


        /// <summary>
        /// The default PlotModel is built once in a static initializer; the constructor replaces it
        /// for each page instance.
        /// </summary>
        public static readonly BindableProperty PlotProperty =
          BindableProperty.Create(
            "Plot",
            typeof(PlotModel),
            typeof(BodyMetricsPage), new PlotModel
            {
                Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor(),
            }, BindingMode.OneWay);

        public PlotModel Plot
        {
            get { return (PlotModel)GetValue(PlotProperty); }
            set { SetValue(PlotProperty, value); }
        }
        public static readonly BindableProperty  ModelProperty =
            BindableProperty.Create(
                "Model", 
                typeof(BodyMetricsModel), 
                typeof(BodyMetricsPage), null, BindingMode.OneWay);
        public static readonly BindableProperty ReportProperty =
        BindableProperty.Create(
            "Report",
            typeof(ReportingModel),
            typeof(BodyMetricsPage), null, BindingMode.OneWay);
        public static readonly BindableProperty GoalsProperty =
        BindableProperty.Create(
            "Goals",
            typeof(AchievementModel),
            typeof(BodyMetricsPage), null, BindingMode.OneWay);
        /// <summary>
        /// TwoWay so that an edit field bound to Weight writes the typed value back here for
        /// saveWeight_Click to read.
        /// </summary>
        public static readonly BindableProperty WeightProperty =
        BindableProperty.Create(
            nameof(Weight),
            typeof(double),
            typeof(BodyMetricsPage), 0.0, BindingMode.TwoWay);
        public BodyMetricsModel Model
        {
            get { return (BodyMetricsModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }
        public ReportingModel Report
        {
            get { return (ReportingModel)GetValue(ReportProperty); }
            set { SetValue(ReportProperty, value); }
        }
        public AchievementModel Goals
        {
            get { return (AchievementModel)GetValue(GoalsProperty); }
            set { SetValue(GoalsProperty, value); }
        }
        public double Weight
        {
            get { return (double)GetValue(WeightProperty); }
            set { SetValue(WeightProperty, value); }
        }
        public static readonly BindableProperty IsEditProperty =
        BindableProperty.Create(
            nameof(IsEdit),
            typeof(bool),
            typeof(BodyMetricsPage), false, BindingMode.OneWay);
        public bool IsEdit
        {
            get { return (bool)GetValue(IsEditProperty); }
            set { SetValue(IsEditProperty, value); }
        }
        private ChartType _currentChart;
        private bool _isRefreshing = false;
        /// <summary>
        /// Raises PropertyChanged by hand because it uses a plain field rather than a bindable
        /// property, so a bound refresh indicator can follow it.
        /// </summary>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        /// <summary>
        /// Each read builds a new Command. Execute returns at the first await, so the chart and
        /// list are updated only after loading finishes.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    // Local storage is read only while the model reports no loaded data.
                    if (!Model.IsDataLoaded)
                    {
                        await Model.LoadLocalAsync();

                    }
                    // The remote load runs only when the local load left no items.
                    if (Model.Items.Count == 0)
                    {
                        await Model.LoadAsync();
                    }
                    SetPlotModel();
                    listWeight.ItemsSource = Model.Report.Items;
                    IsRefreshing = false;
                    return;
                });
            }
        }

        void OnChartTapped(object sender, EventArgs args)
        {
            SetPlotModel();
        }
        private bool _isSettingPlot = false;
        /// <summary>
        /// A non-null startDate keeps only entries at or after that time. All calls in this page
        /// pass no date, so the full history is plotted.
        /// </summary>
        private void SetPlotModel(DateTimeOffset? startDate = null)
        {
            IEnumerable<BodyMetrics> data = Model.Items;
            if (startDate != null)
            {
                data = Model.Items.Where(b => b.activityTime >= startDate);
            }
            var unit = MathHelper.GetWeightUnit();
            // An empty sequence gives 0 here instead of letting Min or Max throw.
            var minData = data.Count() == 0 ? 0 : data.Min(b => b.weightConverted);
            var maxData = data.Count() == 0 ? 0 : data.Max(b => b.weightConverted);
            var goalWeight = BelroVik.MathHelper.ConvertWeight(BelroVik.CommonState.Achievements.CurrentWeightGoal);
            // The axis extends below the goal. For example, data minimum 80 and goal 70 give
            // min(80, 59.5) = 59.5. With no goal (0), the data minimum is used.
            var minY = goalWeight > 0 ? Math.Min(minData, goalWeight * 0.85) : minData;
            // Reached when there is no data, even if a goal is set, because min(0, goal*0.85) is
            // 0. The axis then falls back to 85% of the average weight for the profile's sex.
            if (minY == 0)
            {
                minY = BelroVik.MathHelper.ConvertWeight(BelroVik.MathHelper.GetAverageWeight(BelroVik.CommonState.Account.UserProfile.isFemale) * 0.85);
            }
            // For example, data maximum 90 and goal 70 give max(90, 80.5) = 90. With no goal,
            // goal*1.15 is 0 and the data maximum wins.
            var maxY = Math.Max(maxData, goalWeight * 1.15);
            // Only when there is no data and no goal; 115% of the average weight is then used as
            // the ceiling.
            if (maxY == 0)
            {
                maxY = BelroVik.MathHelper.ConvertWeight(BelroVik.MathHelper.GetAverageWeight(BelroVik.CommonState.Account.UserProfile.isFemale) * 1.15);
            }
            var plot = new PlotModel
            {
                Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor(),
                TextColor = OxyColors.White,
            };
            plot.Axes.Add(new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                IntervalType = DateTimeIntervalType.Months,
                StringFormat = "dd-MMM",
            });
            plot.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Right,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                Unit = unit,
                Minimum = minY,
                Maximum = maxY,
            });
            
            // DataFieldX and DataFieldY are property names read by reflection from BodyMetrics, so
            // renaming those properties breaks the series without a compile error.
            plot.Series.Add(new LineSeries
            {
                Title = ElbeRio.Properties.Resources.Weight,
                ItemsSource = data,
                DataFieldX = "activityDateTime",
                DataFieldY = "weightConverted",
                Color = BelroVik.ColorHelpers.Color.AppFrameworkLightColor.ToOxyColor(),
                MarkerSize = 5,
                MarkerType = MarkerType.Circle,
                MarkerFill = BelroVik.ColorHelpers.Color.AppFrameworkLightColor.ToOxyColor(),
                MarkerStroke = BelroVik.ColorHelpers.Color.AppFrameworkExtraDarkColor.ToOxyColor(),
                MarkerStrokeThickness = 2
            });
            // Checks the raw goal, not the converted value. The label rounds to whole units, so a
            // goal of 70.4 shows as "70".
            if (BelroVik.CommonState.Achievements.CurrentWeightGoal > 0)
            {
                plot.Annotations.Add(new LineAnnotation
                {
                    LineStyle = LineStyle.Dash,
                    Color = OxyColors.White,
                    Y = goalWeight,
                    StrokeThickness = 2,
                    Type = LineAnnotationType.Horizontal,
                    Text = $"{ElbeRio.Properties.Resources.Goals} {goalWeight:F0} {unit}",
                });
            }
            

            // Both the bindable Plot property and the chart control get the same new model, so the
            // chart redraws even without a binding on it.
            Plot = plot;
            chart.Model = Plot;
        }

        private void UpdateToolbar()
        {
            // Clears any toolbar items the XAML declared, leaving the page with no toolbar.
            ToolbarItems.Clear();
        }
        private async void goals_Click(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new GoalsPage());
        }

        private async void reportView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is ReportingItem item)
            {
                // Tapping a pro report item without an active season pass opens the store; every
                // other tap does nothing.
                if (!CommonState.License.IsActiveSeasonPass && item.IsPro)
                {
                    await Navigation.PushAsync(new StorePage());
                }

            }
        }

        private void Weight_Tapped(object sender, EventArgs e)
        {
            IsEdit = true;
        }

        private void editWeight_Click(object sender, EventArgs e)
        {
            IsEdit = true;
        }

        private async void saveWeight_Click(object sender, EventArgs e)
        {
            // A weight of 0 is treated as no entry: nothing is saved, and edit mode still closes.
            if (Weight != 0)
            {
                var kg = BelroVik.MathHelper.ConvertWeightToKg(Weight);
                // Overwrites today's entry in kilograms before it is persisted.
                Model.Today.weight = kg;
                await Model.AddOrUpdate(Model.Today);
                // Raises change notifications so views bound to Today, ItemsDescending and the
                // report items re-read them.
                Model.NotifyPropertyChanged("Today", "ItemsDescending");
                Report.NotifyPropertyChanged("Items");
                listWeight.ItemsSource = Model.Report.Items;
                // Reruns the refresh so the chart picks up the saved value.
                RefreshCommand.Execute(null);
            }
            IsEdit = false;
        }

        private void cancelWeight_Click(object sender, EventArgs e)
        {
            IsEdit = false;
        }

        private void weight_Edit(object sender, EventArgs e)
        {
        }

        private async void weight_Delete(object sender, EventArgs e)
        {
            // The context menu item carries the row's data in CommandParameter. Anything other
            // than BodyMetrics is ignored.
            var button = (MenuItem)sender;
            var metrics = button.CommandParameter as BodyMetrics;
            if(metrics != null)
            {
                var confirm = await DisplayAlert(Properties.Resources.Delete, Properties.Resources.zConfirm,
                                Properties.Resources.OK, Properties.Resources.Cancel);
                if (confirm)
                {
                    // Deletes through CommonState.Account.Body, the same object the constructor
                    // stored in Model, so the chart and list that follow see the removal.
                    await CommonState.Account.Body.DeleteAsync(metrics);
                    SetPlotModel();
                    listWeight.ItemsSource = Model.Report.Items;
                }
            }
        }
    }
}
