/*
 * Renders the shared map view on Android on top of a native Google map. The Forms map's
 * TrackingUpdated and RefreshMapView events drive drawing. UpdateIndex splits the tracking points
 * into activity groups, and Redraw clears the map and rebuilds one polyline per group, with
 * optional distance pins, before fitting the camera. Append adds one live point to the current
 * segment and then follows the user. Drawing needs both the native map from OnMapReady and a
 * completed layout. Exceptions in these paths are logged or swallowed rather than thrown.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Graphics;
using System;
using Android.OS;
using Android.Views;
using System.Collections.Generic;
using ElbeRio;
using Xamarin.Forms;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using BelroVik;
using System.Linq;
using System.Timers;

[assembly: ExportRenderer(typeof(ElbeRio.MapView), typeof(MapViewRenderer))]
namespace ElbeRio
{
    using Xamarin.Forms.Maps;
    using Android.Gms.Maps.Model;
    using Android.Locations;

    public class MapViewRenderer : MapRenderer, IOnMapReadyCallback
    {
        /// <summary>
        /// The Forms map. Its Tracking, Route and Show* flags are read on every draw.
        /// </summary>
        private MapView _formsMap;
        GoogleMap _googleMap;
		/// <summary>
		/// _tracks holds every point drawn in the current pass and feeds FitToView. _indexedTracks
		/// pairs each tracking point with its activity group number.
		/// </summary>
		List<TrackingLocation> _tracks = new List<TrackingLocation> ();
		List<ActivityMapGrouping> _indexedTracks = new List<ActivityMapGrouping>();
		/// <summary>
		/// -1 in both fields means no point has been grouped yet, and UpdateIndex(0) puts them back
		/// to that state.
		/// </summary>
		int _activityGroupIndex = -1;
		int _currentActivityType = -1;

		bool _isDrawnDone = false;
		/// <summary>
		/// Points of the segment currently being drawn; Append extends this list and draws it
		/// again.
		/// </summary>
		List<TrackingLocation> _lastTracks;
		bool _isLayoutSet = false;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            var oldMapView = e.OldElement;
            var newMapView = e.NewElement;

            if (newMapView != null)
            {
                _formsMap = (MapView)e.NewElement;
                 _formsMap.TrackingUpdated += _formsMap_TrackingUpdated;
               _formsMap.RefreshMapView += _mapView_RefreshMapView;
				
				
				// The native map arrives later through OnMapReady, and until then Redraw returns
				// at once.
				Control.GetMapAsync(this);
            }
        }

		void _formsMap_TrackingUpdated (int index, bool redraw)
		{
			try {
				// When redraw is false, only the point at index is new; when true, everything is
				// rebuilt.
				if (!redraw) {
					Append (index);
				} else {
					Redraw ();
				}
			} catch (System.Exception ex) {
				Logger.WriteLine (ex);
			}
		}
		
		public void OnMapReady (GoogleMap googleMap)
		{
			_googleMap = googleMap;
			_googleMap.MyLocationEnabled = true;
			_googleMap.UiSettings.CompassEnabled = true;
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			base.OnLayout (changed, l, t, r, b);
			
		
			// Bounds-based camera moves need a measured view, so the flag is set before Redraw can
			// reach FitToView.
			_isLayoutSet = true;
			Redraw ();
			
			if (changed)
				_isDrawnDone = false;				
		}

		void _mapView_RefreshMapView ()
		{
			Redraw ();
		}

		void FitToView ()
		{
			try {
				if (_isLayoutSet) {
					if (_tracks != null && _tracks.Count > 0) {
						var builder1 = new LatLngBounds.Builder ();
					
						foreach (var track in _tracks) {
							builder1.Include (new LatLng (track.Latitude, track.Longitude));
						}		

						if (_formsMap != null && _formsMap.Route != null && _formsMap.Route.Count > 0) {
							foreach (var route in _formsMap.Route) {
								builder1.Include (new LatLng (route.Latitude, route.Longitude));
							}
						}

						// The camera covers all tracked and route points, with 5 pixels of
						// padding.
						_googleMap.MoveCamera (CameraUpdateFactory.NewLatLngBounds (builder1.Build (), 5));
					} else {
						// With no tracked points, the camera falls back to the last known
						// coordinate at zoom 14.
						if (CommonState.LocationData.LastCoordinate != null)
							_googleMap.MoveCamera (CameraUpdateFactory.NewLatLngZoom (new LatLng (CommonState.LocationData.LastCoordinate.Latitude, CommonState.LocationData.LastCoordinate.Longitude), 14));
					}
						
				}
			} catch {
				
			}
		}

		void FitLiveToView ()
		{
			try {
				if (_isLayoutSet &&  CommonState.LocationData.LastCoordinate != null) {
					_googleMap.MoveCamera (CameraUpdateFactory.NewLatLngZoom (new LatLng (CommonState.LocationData.LastCoordinate.Latitude, CommonState.LocationData.LastCoordinate.Longitude), 14));
				}
			} catch {
				
			}
		}

		public void Redraw ()
		{
			if (_googleMap == null)
				return;
            
			try {
				// Both the point list and all map overlays are cleared, so each pass redraws from
				// scratch.
				_tracks.Clear ();
				_googleMap.Clear ();

				// With no tracking points, the camera centres on the user and only the planned
				// route is drawn. The route is coloured by speed only while tracking is off.
				if (_formsMap.Tracking == null || _formsMap.Tracking.Count () == 0) {
					// Move the map camera to where the user is.
					if (CommonState.LocationData.LastCoordinate != null) {
						var position = new LatLng (CommonState.LocationData.LastCoordinate.Latitude, CommonState.LocationData.LastCoordinate.Longitude);
						var builder = CameraPosition.InvokeBuilder ();
						builder.Target (position);
						builder.Zoom (14);

						var cameraPosition = builder.Build ();
						var cameraUpdate = CameraUpdateFactory.NewCameraPosition (cameraPosition);

						_googleMap.MoveCamera (cameraUpdate);
					}

					if (_formsMap.Route != null && _formsMap.Route.Count > 0) {
						if (_formsMap.ShowMulticolorSpeed && !CommonState.IsTrackingOn) {
							MulticolorPolylineSegment.AddMulticolorSegments (_googleMap, _formsMap.Route);
						} else {
							MulticolorPolylineSegment.AddSingleColorSegment (_googleMap, _formsMap.Route, Android.Graphics.Color.Red);
						}
					}

				} else {

					// Regroups the whole tracking list from the first point.
					UpdateIndex (0);

					// GroupBy keeps groups in order of first appearance, so each activity group
					// becomes its own polyline in track order.
					var groups = _indexedTracks.GroupBy(t => t.index).Select(activityGroups => new { key = activityGroups.Key, details = activityGroups});
					foreach (var group in groups) {
					
						_lastTracks = new List<TrackingLocation> ();

						var legDistance = 0.0;
						TrackingLocation last = null;
						var legIndex = 0;

						foreach (var t in group.details) {
							_lastTracks.Add (t.Location);
							_tracks.Add (t.Location);

							if (last != null) {
								legDistance += MathHelper.CalculateDistance (t.Location.Latitude, t.Location.Longitude, last.Latitude, last.Longitude);
								last = t.Location;
								// A pin is added whenever the summed distance reaches 1609.344 in
								// imperial mode or 1000 otherwise, and the overshoot is dropped.
								// With 400-unit steps in metric, the sum goes 400, 800, 1200,
								// which gives pin "1 km" and a reset, so a pin falls on every
								// third step.
								if (legDistance >= (CommonState.IsImperial ? 1609.344 : 1000)) {
									legDistance = 0;
									legIndex++;

									if (!CommonState.IsTrackingOn && _formsMap.ShowMileagePins) {
										var marker = new MarkerOptions ();
										marker.SetPosition (new LatLng (t.Location.Latitude, t.Location.Longitude));
										marker.SetTitle (string.Format ("{0} {1}", legIndex, CommonState.IsImperial ? "mi" : "km"));
			
										_googleMap.AddMarker (marker);
									}
								}
							} else {
								last = t.Location;
							}
						}

						if (_formsMap.ShowMulticolorSpeed && !CommonState.IsTrackingOn) {
							MulticolorPolylineSegment.AddMulticolorSegments (_googleMap, _lastTracks);
						} else {
							MulticolorPolylineSegment.AddSingleColorSegment (_googleMap, _lastTracks, Android.Graphics.Color.Red);
						}
					}

					// Fits the camera to every drawn point plus the route.
					FitToView ();
				}
			} catch (Exception ex) {
				Logger.WriteLine (ex);
			}
		}

		private void UpdateIndex(int newIndex)
		{
			try {
				// Index 0 discards all groups and restarts numbering; a later index appends to the
				// existing groups.
				if (newIndex == 0) {
					_indexedTracks = new List<ActivityMapGrouping>();
					_activityGroupIndex = -1;
					_currentActivityType = -1;
				}

				// Processes every point from newIndex to the end, not just one.
				for (int x = newIndex; x < _formsMap.Tracking.Count (); x++) {
					var track = _formsMap.Tracking.ElementAt (x);
					TrackingLocation prevLocation = null;

					if (_indexedTracks != null) {
						var activity = _indexedTracks.LastOrDefault ();
						if (activity != null)
							prevLocation = activity.Location;
					}

					// The first point opens group 0. A later point opens a new group when its
					// activity type differs, when it lies more than 1000 from the previous grouped
					// point, or when it comes over 30 minutes after that point. For example, two
					// same-type points 40 minutes apart land in groups 0 and 1.
					if (_activityGroupIndex == -1) {
						_activityGroupIndex = 0;
						_currentActivityType = track.activityTypeId;
					} else if (track.activityTypeId != _currentActivityType ||
                        (_indexedTracks.Count > 0 && prevLocation != null &&
                         (MathHelper.CalculateDistance (prevLocation.Latitude, prevLocation.Longitude, track.Latitude, track.Longitude) > 1000 ||
                          track.Time - _indexedTracks.Last().Location.Time > TimeSpan.FromMinutes(30)))) {
						_activityGroupIndex++;
						_currentActivityType = track.activityTypeId;
					}

					_indexedTracks.Add (new ActivityMapGrouping () {
						index = _activityGroupIndex,
						Location = track
					});
				}
			} catch (Exception ex) {
				Logger.WriteLine (ex);
			}
		}

		public void Append (int newIndex)
		{
			try {
				// The old type is compared after UpdateIndex, and only a change of activity type
				// starts a new list. _lastTracks must already exist from a Redraw or from a type
				// change; otherwise the exception is logged.
				var old = _currentActivityType;
				UpdateIndex (newIndex);

				var track = _formsMap.Tracking.ElementAt (newIndex);

				if (old != _currentActivityType) {
					_lastTracks = new List<TrackingLocation>();
				}

				_lastTracks.Add (track);
				                   
				_tracks.Add (track);

				// The whole current segment is added again as a new polyline over the existing
				// overlays.
				if (_formsMap.ShowMulticolorSpeed && !CommonState.IsTrackingOn) {
					MulticolorPolylineSegment.AddMulticolorSegments (_googleMap, _lastTracks);
				} else {
					MulticolorPolylineSegment.AddSingleColorSegment (_googleMap, _lastTracks, Android.Graphics.Color.Red);
				}

				// Live updates centre on the user at zoom 14 instead of fitting all points.
				FitLiveToView ();
			} catch (Exception ex) {
				Logger.WriteLine (ex);
			}
		}
		
    }
}
