/*
 * A Xamarin.Forms map that exposes bindable collections for tracking points, a route, mileage
 * pins, friends and activity pins, along with flags that switch pin kinds on or off. Changes to
 * the Tracking collection are passed on through the TrackingUpdated event, but only while
 * IsLiveUpdates is true, and Refresh raises RefreshMapView for whoever subscribes. The small
 * classes at the end carry the data for individual pins and groupings.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using BelroVik;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ElbeRio
{
    public class MapView : Map
    {
        // Bindings

        public bool IsLiveUpdates { get; set; } = false;
        /// <summary>
        /// Raised only by Refresh, with no arguments.
        /// </summary>
        public event RefreshMapViewHandler RefreshMapView;
        /// <summary>
        /// Raised from Tracking_CollectionChanged with a starting index and a flag that is always
        /// false here.
        /// </summary>
        public event TrackingUpdatedHandler TrackingUpdated;
        /// <summary>
        /// The bindable default is false, but the region constructor sets it to true.
        /// </summary>
        public bool ShowMileagePins { get { return (bool)GetValue(ShowMileagePinsProperty); } set { SetValue(ShowMileagePinsProperty, value); } }
        public bool ShowActivityPins { get { return (bool)GetValue(ShowActivityPinsProperty); } set { SetValue(ShowActivityPinsProperty, value); } }
        /// <summary>
        /// Assigning this directly does not attach the change handler; only SetTracking does, so
        /// updates are raised only for a collection passed through it.
        /// </summary>
        public ObservableCollection<TrackingLocation> Tracking { get { return (ObservableCollection<TrackingLocation>)GetValue(TrackingProperty); } set { SetValue(TrackingProperty, value); } }
        public ObservableCollection<TrackingLocation> Route { get { return (ObservableCollection<TrackingLocation>)GetValue(RouteProperty); } set { SetValue(RouteProperty, value); } }
        public ObservableCollection<MileageItem> MileagePushpins { get { return (ObservableCollection<MileageItem>)GetValue(MileagePushpinsProperty); } set { SetValue(MileagePushpinsProperty, value); } }
        public ObservableCollection<Team> Friends { get { return (ObservableCollection<Team>)GetValue(FriendsProperty); } set { SetValue(FriendsProperty, value); } }
        public ObservableCollection<ActivityPushpin> ActivityPushpins { get { return (ObservableCollection<ActivityPushpin>)GetValue(ActivityPushpinsProperty); } set { SetValue(ActivityPushpinsProperty, value); } }

        // Binding properties

        public static readonly BindableProperty ShowMileagePinsProperty = BindableProperty.Create(
        propertyName: "ShowMileagePins",
        returnType: typeof(bool),
        declaringType: typeof(MapView),
        defaultValue: false,
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ShowActivityPinsProperty = BindableProperty.Create(
        propertyName: "ShowActivityPins",
        returnType: typeof(bool),
        declaringType: typeof(MapView),
        defaultValue: false,
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TrackingProperty = BindableProperty.Create(
        propertyName: "Tracking",
        returnType: typeof(ObservableCollection<TrackingLocation>),
        declaringType: typeof(MapView),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty RouteProperty = BindableProperty.Create(
        propertyName: "Route",
        returnType: typeof(ObservableCollection<TrackingLocation>),
        declaringType: typeof(MapView),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty MileagePushpinsProperty = BindableProperty.Create(
        propertyName: "MileagePushpins",
        returnType: typeof(ObservableCollection<MileageItem>),
        declaringType: typeof(MapView),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty FriendsProperty = BindableProperty.Create(
        propertyName: "Friends",
        returnType: typeof(ObservableCollection<Team>),
        declaringType: typeof(MapView),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ActivityPushpinsProperty = BindableProperty.Create(
        propertyName: "ActivityPushpins",
        returnType: typeof(ObservableCollection<ActivityPushpin>),
        declaringType: typeof(MapView),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Starts with an empty tracking collection that is already wired for change events, and
        /// turns on both mileage and activity pins.
        /// </summary>
        public MapView(MapSpan region) : base(region)
        {
            SetTracking(new ObservableCollection<TrackingLocation>());
            ShowMileagePins = true;
            ShowActivityPins = true;
        }

        /// <summary>
        /// Centres on the last known coordinate with a 0.1 by 0.1 degree span. Unlike the region
        /// constructor, it leaves Tracking null and both pin flags false until they are set.
        /// </summary>
        public MapView() : base(new MapSpan(new Position(CommonState.LocationData.LastCoordinate.Latitude, CommonState.LocationData.LastCoordinate.Longitude), 0.1, 0.1))
        {
        }

        /// <summary>
        /// Each call adds a handler to the given collection. Passing null stores null and then
        /// throws when the handler is attached.
        /// </summary>
        public void SetTracking(ObservableCollection<TrackingLocation> tracking)
        {
            Tracking = tracking;
            Tracking.CollectionChanged += Tracking_CollectionChanged;
        }

        /// <summary>
        /// Example: adding a point at index 5 raises TrackingUpdated(5, false), while a remove,
        /// move, replace or reset raises TrackingUpdated(0, false). Exceptions thrown by
        /// subscribers are logged and not passed on.
        /// </summary>
        private void Tracking_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes made while live updates are off are dropped, not queued.
            if (!IsLiveUpdates)
                return;

            try
            {
                if (TrackingUpdated != null)
                {
                    if (e.Action == NotifyCollectionChangedAction.Add)
                        TrackingUpdated(e.NewStartingIndex, false);
                    else
                        TrackingUpdated(0, false);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void Refresh()
        {
            if (RefreshMapView != null)
                RefreshMapView();
        }

        /// <summary>
        /// Unlike the properties above, these plain properties are not backed by bindable
        /// properties, so they cannot be binding targets and are set in code.
        /// </summary>
        public bool ShowFriendPins { get; set; }
        public bool ShowMulticolorSpeed { get; set; }
        public bool IsUserLocationVisible { get; set; }
    }

    /// <summary>
    /// The label text and position for one mileage pin.
    /// </summary>
    public class MileageItem
    {
        public string Mileage { get; set; }
        public BelroVik.Point Coordinate { get; set; }
    }

    /// <summary>
    /// The symbol and colour strings and the position for one activity pin.
    /// </summary>
    public class ActivityPushpin
    {
        public string ActivitySymbol { get; set; }
        public string ActivityColor { get; set; }
        public BelroVik.Point Coordinate { get; set; }

    }

    /// <summary>
    /// Pairs an integer index with a tracking location.
    /// </summary>
    public class ActivityMapGrouping
    {
        public int index { get; set; }
        public TrackingLocation Location { get; set; }
    }

}
