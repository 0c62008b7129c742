/*
 * Builds and maintains the list of report items that a screen shows for one data source: today's
 * laps, step counts, a team, a training plan, a resort, a route, body metrics or sensor data. Each
 * Init method clears Items and fills it with items that point at a source object and a property
 * name. It then numbers the items, picks a Spotlight item and rebuilds ItemsFiltered from the
 * rest, in that order. Some Init methods also subscribe to the source's PropertyChanged, and the
 * handlers rebind items whose PropertyClass matches when the source swaps a child object. Icon
 * names on the items resolve through the two static tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace BelroVik
{
	using ElbeRio.Properties;

	/// <summary>
	/// Holds three views of one report: Items, the whole list; Spotlight, one chosen item; and
	/// ItemsFiltered, the rest minus types that don't fit the current activity. The sensor layouts
	/// also fill ItemsGrouped. Every Init method replaces the contents of Items, so the last one
	/// called decides what the model shows.
	/// </summary>
	public class ReportingModel : ViewModel
	{
		/// <summary>
		/// Maps an icon name used on report items to a single-character string. Several names share
		/// one value, for example "elevation", "elevationgain" and "resort". Read it through
		/// GetCharById, which doesn't throw on unknown names.
		/// </summary>
		public static Dictionary<string, string> reportIcons = new Dictionary<string, string>
		{
			{ "location", "\uE005" },
			{ "watch", "\uE014" },
			{ "calories", "\uE01D" },
			{ "pace", "\uE013" },
			{ "speed", "\uE09B" },
			{ "avgspeed", "\uE09C" },
			{ "elevation", "\uE084" },
			{ "elevationgain", "\uE084" },
			{ "incline", "\uE602" },
			{ "splits", "\uE2D1" },
			{ "airtime", "\uE1D5" },
			{ "drop", "\uE1DC" },
			{ "refresh", "\uE014" },
			{ "feet", "\uE603" },
			{ "friends", "\uE009" },
			{ "heart", "\uE907" },
			{ "photos", "\uE020" },
			{ "target", "\uE039" },
			{ "leaders", "\uE02E" },
			{ "snow", "\uE08B" },
			{ "world", "\uE08B" },
			{ "fb", "\uF09A" },
			{ "twitter", "\uF099" },
			{ "video", "\uE08B" },
			{ "phone", "\uE08B" },
			{ "stats", "\uE018" },
			{ "cup", "\uE022" },
			{ "settings", "\uE021" },
			{ "training", "\uE0CE" },
			{ "trails", "\uE902" },
			{ "help", "\uE901" },
			{ "home", "\uE903" },
			{ "weight", "\uE90A" },
			{ "calendar", "\uE905" },
			{ "resort", "\uE084" },
			{ "walk", "\uE068" },
			{ "run", "\uE07E" },
			{ "up", "\uF062" },
			{ "down", "\uF063" },
			{ "same", "\uF068" },
			{ "person", "\uE908" },
			{ "sailing", "\uE90C" },
			{ "hiking", "\uE0B2" },
			{ "compass", "\uE006" },
			{ "barometer", "\uE003" },
			{ "sensor", "\uE12F" },
			{ "average", "\uE09C" },
			{ "team", "\uE251" }
		};
		public static Dictionary<string, string> reportCodes = new Dictionary<string, string>
		{
			{ "location", "e005" },
			{ "watch", "e014" },
			{ "calories", "e01d" },
			{ "pace", "e013" },
			{ "speed", "e09b" },
			{ "avgspeed", "e09c" },
			{ "elevation", "e084" },
			{ "elevationgain", "e084" },
			{ "incline", "e602" },
			{ "splits", "e2d1" },
			{ "airtime", "e1d5" },
			{ "drop", "e1dc" },
			{ "refresh", "e014" },
			{ "feet", "e603" },
			{ "friends", "e009" },
			{ "heart", "e907" },
			{ "photos", "e020" },
			{ "target", "e039" },
			{ "leaders", "e02e" },
			{ "snow", "e08b" },
			{ "world", "e08b" },
			{ "fb", "f09a" },
			{ "twitter", "f099" },
			{ "video", "e08b" },
			{ "phone", "e08b" },
			{ "stats", "e018" },
			{ "cup", "e022" },
			{ "settings", "e021" },
			{ "training", "e0ce" },
			{ "trails", "e902" },
			{ "help", "e901" },
			{ "home", "e903" },
			{ "weight", "e90a" },
			{ "calendar", "e905" },
			{ "resort", "e084" },
			{ "walk", "e068" },
			{ "run", "e07e" },
			{ "up", "f062" },
			{ "down", "f063" },
			{ "same", "f068" },
			{ "person", "e908" },
			{ "sailing", "e90c" },
			{ "hiking", "e0b2" },
			{ "compass", "e006" },
			{ "barometer", "e003" },
			{ "sensor", "e12f" },
			{ "average", "e09c" },
			{ "team", "e251" }
		};

		Dictionary<string, ReportingItem> _properties = new Dictionary<string, ReportingItem>();

		ObservableCollection<ReportingItem> _items = new ObservableCollection<ReportingItem>();
		/// <summary>
		/// The Init methods call Clear and Add on this same collection and never replace it, so the
		/// setter only runs when outside code assigns a new collection.
		/// </summary>
		public ObservableCollection<ReportingItem> Items
		{
			get 
			{ 
				return _items;
			}
			set 
			{
				// Spotlight and ItemsFiltered are passed along with Items because both are derived
				// from its contents.
				SetValue<ObservableCollection<ReportingItem>>(ref _items, value, "Items", "Spotlight", "ItemsFiltered");
			}
		}

		/// <summary>
		/// Rebuilt as a new collection on each UpdateFilteredItems call, so code bound to it sees a
		/// new instance rather than changes to the old one.
		/// </summary>
		ObservableCollection<ReportingItem> _itemsFiltered = new ObservableCollection<ReportingItem>();
		public ObservableCollection<ReportingItem> ItemsFiltered
		{
			get 
			{ 
				return _itemsFiltered;
			}
			set 
			{
				SetValue<ObservableCollection<ReportingItem>>(ref _itemsFiltered, value, "ItemsFiltered");
			}
		}

		/// <summary>
		/// Chosen by each Init method and left out of ItemsFiltered by ReportId, so the spotlight
		/// item never shows in both places.
		/// </summary>
		ReportingItem _spotlight;
		public ReportingItem Spotlight
		{
			get 
			{ 
				return _spotlight;
			}
			set 
			{
				SetValue<ReportingItem>(ref _spotlight, value, "Spotlight");
			}
		}

		/// <summary>
		/// A plain auto-property that doesn't go through SetValue. Only InitSensor and
		/// InitSensorSummary assign it, so after any other Init it keeps its last sensor grouping,
		/// or null.
		/// </summary>
		public ObservableCollection<ObservableGrouping<string, ReportingItem>> ItemsGrouped { get; set; }

		/// <summary>
		/// Looks up the character for an icon name. A null symbol makes ContainsKey throw.
		/// </summary>
		public static string GetCharById(string symbol)
		{
			if (reportIcons.ContainsKey(symbol))
				return reportIcons[symbol];

			// An unknown name returns the first entry the dictionary enumerates instead of
			// throwing, so a misspelled Icon still shows some character.
			return reportIcons.First().Value;
		}

		/// <summary>
		/// Same lookup and fallback as GetCharById, but returns the hex text form from reportCodes.
		/// </summary>
		public static string GetCodeById(string symbol)
		{
			if (reportCodes.ContainsKey(symbol))
				return reportCodes[symbol];

			return reportCodes.First().Value;
		}

		public ReportingModel()
		{
		}

		/// <summary>
		/// Builds the live activity report from the account's lap summary and the location data. It
		/// is the only layout that uses ActivityAirtime, Cadence, Splits and Descents, the types
		/// UpdateFilteredItems can exclude.
		/// </summary>
		public void Init()
		{
			Items.Clear();

			// Lets LapSummary_PropertyChanged rebind items when LapSummary replaces its
			// TodayMetrics or ActivityMetrics object. Each call adds another subscription.
			CommonState.Account.LapSummary.PropertyChanged += LapSummary_PropertyChanged;

			// PropertyClass names the LapSummary property that Source was taken from, and the
			// handler matches on it. Items without a PropertyClass, such as the location data
			// items here, are never rebound.
			Items.Add(new ReportingItem { PropertyClass = "TodayMetrics", Source = CommonState.Account.LapSummary.TodayMetrics, PropertyName = "Distance", ReportingType = ReportingValueType.Distance, Title = string.Format("{0}/{1}", Resources.Distance, Resources.Today), Icon = "location" });
			Items.Add(new ReportingItem { Source = CommonState.LocationData, PropertyName = "ActivityDuration", ReportingType = ReportingValueType.ActivityDuration, Title = Resources.Time, Icon = "watch" });
			Items.Add(new ReportingItem { PropertyClass = "TodayMetrics", Source = CommonState.Account.LapSummary.TodayMetrics, PropertyName = "Calories", ReportingType = ReportingValueType.TodayCalories, Title = Resources.Calories, Icon = "calories" });
			Items.Add(new ReportingItem { PropertyClass = "ActivityMetrics", Source = CommonState.Account.LapSummary.ActivityMetrics, PropertyName = "PaceTime", ReportingType = ReportingValueType.Pace, Title = Resources.Pace, Icon = "pace" });
			Items.Add(new ReportingItem { PropertyClass = "TodayMetrics", Source = CommonState.Account.LapSummary.TodayMetrics, PropertyName = "MaxSpeed", ReportingType = ReportingValueType.MaxSpeed, Title = Resources.SpeedLong, Icon = "speed" });
			Items.Add(new ReportingItem { PropertyClass = "TodayMetrics", Source = CommonState.Account.LapSummary.TodayMetrics, PropertyName = "AverageSpeed", ReportingType = ReportingValueType.AverageSpeed, Title = Resources.AvgSpeed, Icon = "speed" });
			// A second Distance item, read from ActivityMetrics. Because the spotlight is chosen
			// with FirstOrDefault on Distance, it goes to the today item at index 0, and this one
			// at index 6 stays in ItemsFiltered.
			Items.Add(new ReportingItem { PropertyClass = "ActivityMetrics", Source = CommonState.Account.LapSummary.ActivityMetrics, PropertyName = "Distance", ReportingType = ReportingValueType.Distance, Title = string.Format("{0}/{1}", Resources.Distance, Resources.Activity), Icon = "location" });
			Items.Add(new ReportingItem { Source = CommonState.LocationData, PropertyName = "LastAltitude", ReportingType = ReportingValueType.Elevation, Title = Resources.Elevation, Icon = "elevation" });
			Items.Add(new ReportingItem { PropertyClass = "TodayMetrics", Source = CommonState.Account.LapSummary.TodayMetrics, PropertyName = "Vertical", ReportingType = ReportingValueType.ElevationGain, Title = Resources.ElevationGain, Icon = "elevationgain" });
			Items.Add(new ReportingItem { PropertyClass = "ActivityMetrics", Source = CommonState.Account.LapSummary.ActivityMetrics, PropertyName = "Slope", ReportingType = ReportingValueType.Incline, Title = Resources.Incline, Icon = "incline", IsPro = true });
			// Splits and Descents both read RunCount. UpdateFilteredItems keeps at most one of
			// them, depending on calcMethod.
			Items.Add(new ReportingItem { PropertyClass = "TodayMetrics", Source = CommonState.Account.LapSummary.TodayMetrics, PropertyName = "RunCount", ReportingType = ReportingValueType.Splits, Title = Resources.Splits, Icon = "splits", IsPro = true });
			Items.Add(new ReportingItem { PropertyClass = "TodayMetrics", Source = CommonState.Account.LapSummary.TodayMetrics, PropertyName = "RunCount", ReportingType = ReportingValueType.Descents, Title = Resources.Descents, Icon = "splits" });
			Items.Add(new ReportingItem { PropertyClass = "ActivityMetrics", Source = CommonState.Account.LapSummary.ActivityMetrics, PropertyName = "airTime", ReportingType = ReportingValueType.ActivityAirtime, Title = Resources.AirTime, Icon = "airtime", IsPro = true });
			Items.Add(new ReportingItem { PropertyClass = "TodayMetrics", Source = CommonState.Account.LapSummary.TodayMetrics, PropertyName = "Hydration", ReportingType = ReportingValueType.Hydration, Title = Resources.Hydration, Icon = "drop", IsPro = true });
			Items.Add(new ReportingItem { PropertyClass = "ActivityMetrics", Source = CommonState.Account.LapSummary.ActivityMetrics, PropertyName = "Cadence", ReportingType = ReportingValueType.Cadence, Title = Resources.Cadence, Icon = "refresh", IsPro = true });

			// Ids must be set before the Spotlight is chosen and the list is filtered, because
			// filtering matches the spotlight by ReportId. With unset ids, items sharing the
			// default value would drop out with it.
			SetNewIds();

			// Runs before UpdateFilteredItems so the spotlight is already known when the filtered
			// list leaves it out.
			Spotlight = Items.FirstOrDefault(r => r.ReportingType == ReportingValueType.Distance);

			UpdateFilteredItems();

			// Sent last, after Items, Spotlight and ItemsFiltered are all set, so listeners see
			// the finished report.
			CommonState.OnMessageSent(this, "reportRefreshed");
		}

		/// <summary>
		/// Builds the step-count report from the motion data's Today object, with Steps as the
		/// spotlight. The Init order is the same as in the other layouts.
		/// </summary>
		public void InitSteps()
		{
			Items.Clear();

			CommonState.Motion.PropertyChanged += Motion_PropertyChanged;

			// Every item here has PropertyClass "Today", so Motion_PropertyChanged rebinds all of
			// them when Motion replaces Today.
			Items.Add(new ReportingItem { PropertyClass = "Today", PropertyName = "Steps", Source = CommonState.Motion.Today, ReportingType = ReportingValueType.SourceInt, Title = Resources.Steps, Icon = "feet" });
			Items.Add(new ReportingItem { PropertyClass = "Today", PropertyName = "Distance", Source = CommonState.Motion.Today, ReportingType = ReportingValueType.Distance, Title = Resources.Distance, Icon = "location" });
			Items.Add(new ReportingItem { PropertyClass = "Today", PropertyName = "Calories", Source = CommonState.Motion.Today, ReportingType = ReportingValueType.Calories, Title = Resources.Calories, Icon = "calories" });
			Items.Add(new ReportingItem { PropertyClass = "Today", PropertyName = "ActiveTime", Source = CommonState.Motion.Today, ReportingType = ReportingValueType.SourceTime, Title = Resources.Time, Icon = "watch" });
			Items.Add(new ReportingItem { PropertyClass = "Today", PropertyName = "StepsPerMinute", Source = CommonState.Motion.Today, ReportingType = ReportingValueType.SourceInt, Title = Resources.Pace, Icon = "pace", IsPro = true });
			Items.Add(new ReportingItem { PropertyClass = "Today", PropertyName = "Hydration", Source = CommonState.Motion.Today, ReportingType = ReportingValueType.Hydration, Title = Resources.Hydration, Icon = "drop", IsPro = true });

			SetNewIds();

			Spotlight = Items.FirstOrDefault(r => r.PropertyName == "Steps");

			UpdateFilteredItems();

			CommonState.OnMessageSent(this, "reportRefreshed");
		}

		/// <summary>
		/// Rebinds Today-class items when the motion model announces a new Today object. It reads
		/// the new value from CommonState.Motion, not from sender.
		/// </summary>
		void Motion_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Today")
			{
				foreach (var item in Items.Where(item => item.PropertyClass == "Today"))
					item.Source = CommonState.Motion.Today;
			}
		}

		/// <summary>
		/// Builds the team summary report. Every item reads from team.UserSummary and carries the
		/// class "UserSummary" so team_PropertyChanged can rebind them. The spotlight is the
		/// Distance item at index 1.
		/// </summary>
		public void InitTeam(Team team)
		{
			Items.Clear();

			// Subscribes to this team instance. A later InitTeam with a different team adds a
			// subscription to that team too.
			team.PropertyChanged += team_PropertyChanged;
			Items.Add(new ReportingItem { PropertyClass = "UserSummary", PropertyName = "totalDaysCount", Source = team.UserSummary, ReportingType = ReportingValueType.SourceInt, Title = Resources.Days, Icon = "watch" });
			Items.Add(new ReportingItem { PropertyClass = "UserSummary", PropertyName = "totalDistance", Source = team.UserSummary, ReportingType = ReportingValueType.Distance, Title = Resources.Distance, Icon = "location" });
			Items.Add(new ReportingItem { PropertyClass = "UserSummary", PropertyName = "totalVertical", Source = team.UserSummary, ReportingType = ReportingValueType.Vertical, Title = Resources.ElevationGain, Icon = "elevationgain" });
			Items.Add(new ReportingItem { PropertyClass = "UserSummary", PropertyName = "totalKcal", Source = team.UserSummary, ReportingType = ReportingValueType.Calories, Title = Resources.Calories, Icon = "calories" });
			Items.Add(new ReportingItem { PropertyClass = "UserSummary", PropertyName = "totalFriendsCount", Source = team.UserSummary, ReportingType = ReportingValueType.SourceInt, Title = Resources.Friends, Icon = "friends" });
			Items.Add(new ReportingItem { PropertyClass = "UserSummary", PropertyName = "totalLikeCount", Source = team.UserSummary, ReportingType = ReportingValueType.SourceInt, Title = Resources.Likes, Icon = "heart" });
			Items.Add(new ReportingItem { PropertyClass = "UserSummary", PropertyName = "totalStepsCount", Source = team.UserSummary, ReportingType = ReportingValueType.DoubleKilo, Title = Resources.Steps, Icon = "feet", IsPro = true });
			Items.Add(new ReportingItem { PropertyClass = "UserSummary", PropertyName = "totalPicCount", Source = team.UserSummary, ReportingType = ReportingValueType.SourceInt, Title = Resources.PhotoLibrary, Icon = "photos", IsPro = true });
			Items.Add(new ReportingItem { PropertyClass = "UserSummary", PropertyName = "totalRunCount", Source = team.UserSummary, ReportingType = ReportingValueType.DoubleKilo, Title = Resources.Splits, Icon = "splits", IsPro = true });

			SetNewIds();

			Spotlight = Items.FirstOrDefault(r => r.ReportingType == ReportingValueType.Distance);

			UpdateFilteredItems();

			CommonState.OnMessageSent(this, "reportRefreshed");
		}

		/// <summary>
		/// Builds a fixed report for a training plan. No item has a PropertyClass and nothing is
		/// subscribed, so the items stay bound to this plan object until the next Init.
		/// </summary>
		public void InitTrainingPlan(TrainingPackage plan)
		{
			Items.Clear();

			Items.Add(new ReportingItem { PropertyName = "DurationWeeks", Source = plan, ReportingType = ReportingValueType.SourceInt, Title = Resources.Weeks, Icon = "watch" });
			Items.Add(new ReportingItem { PropertyName = "level", Source = plan, ReportingType = ReportingValueType.SourceString, Title = Resources.Level, Icon = "target" });
			Items.Add(new ReportingItem { PropertyName = "ActivityCount", Source = plan, ReportingType = ReportingValueType.SourceInt, Title = Resources.UnitsPlan, Icon = "splits" });
			Items.Add(new ReportingItem { PropertyName = "TotalDistanceGoal", Source = plan, ReportingType = ReportingValueType.Distance, Title = Resources.Distance, Icon = "location" });
			Items.Add(new ReportingItem { PropertyName = "TotalVerticalGoal", Source = plan, ReportingType = ReportingValueType.ElevationGain, Title = Resources.Vertical, Icon = "elevationgain" });
			Items.Add(new ReportingItem { PropertyName = "progress", Source = plan, ReportingType = ReportingValueType.Percent, Title = Resources.Complete, Icon = "leaders" });

			SetNewIds();

			Spotlight = Items.FirstOrDefault(r => r.PropertyName == "DurationWeeks");

			UpdateFilteredItems();

			CommonState.OnMessageSent(this, "reportRefreshed");
		}

		/// <summary>
		/// Builds a fixed resort report. The five Uri and PhoneCall items carry link and phone
		/// properties in their ReportingType. There is no subscription, and the spotlight is
		/// highLiftElevation at index 0.
		/// </summary>
		public void InitResort(SnowReport resort)
		{
			Items.Clear();

			Items.Add(new ReportingItem { PropertyName = "highLiftElevation", Source = resort, ReportingType = ReportingValueType.Ft, Title = Resources.Elevation, Icon = "elevation" });
			Items.Add(new ReportingItem { PropertyName = "lowBaseElevation", Source = resort, ReportingType = ReportingValueType.Ft, Title = Resources.AvgBase, Icon = "elevation" });
			Items.Add(new ReportingItem { PropertyName = "verticalDrop", Source = resort, ReportingType = ReportingValueType.Vertical, Title = Resources.Vertical, Icon = "elevation" });
			Items.Add(new ReportingItem { PropertyName = "OpenLifts", Source = resort, ReportingType = ReportingValueType.SourceString, Title = Resources.OpenLifts, Icon = "splits" });
			Items.Add(new ReportingItem { PropertyName = "OpenTrails", Source = resort, ReportingType = ReportingValueType.SourceString, Title = Resources.OpenTrails, Icon = "elevationgain" });
			Items.Add(new ReportingItem { PropertyName = "BaseText", Source = resort, ReportingType = ReportingValueType.SourceString, Title = Resources.AvgBase, Icon = "snow" });
			Items.Add(new ReportingItem { PropertyName = "webSiteLink", Source = resort, ReportingType = ReportingValueType.Uri, Title = Resources.Website, Icon = "world" });
			Items.Add(new ReportingItem { PropertyName = "resortFacebook", Source = resort, ReportingType = ReportingValueType.Uri, Title = "Facebook", Icon = "fb" });
			Items.Add(new ReportingItem { PropertyName = "resortTwitter", Source = resort, ReportingType = ReportingValueType.Uri, Title = "Twitter", Icon = "twitter" });
			Items.Add(new ReportingItem { PropertyName = "resortYouTube", Source = resort, ReportingType = ReportingValueType.Uri, Title = Resources.Video, Icon = "video" });
			Items.Add(new ReportingItem { PropertyName = "reservationPhone", Source = resort, ReportingType = ReportingValueType.PhoneCall, Title = Resources.Phone, Icon = "phone" });

			SetNewIds();

			Spotlight = Items.FirstOrDefault(r => r.PropertyName == "highLiftElevation");

			UpdateFilteredItems();

			CommonState.OnMessageSent(this, "reportRefreshed");
		}

		/// <summary>
		/// Builds a fixed route report with distance as the spotlight. Like the plan and resort
		/// layouts, it doesn't subscribe to the route.
		/// </summary>
		public void InitRoute(Route route)
		{
			Items.Clear();

			Items.Add(new ReportingItem { PropertyName = "distance", Source = route, ReportingType = ReportingValueType.Distance, Title = Resources.Distance, Icon = "location" });
			Items.Add(new ReportingItem { PropertyName = "elevationGain", Source = route, ReportingType = ReportingValueType.Vertical, Title = Resources.ElevationGain, Icon = "elevationgain", IsPro = true });
			Items.Add(new ReportingItem { PropertyName = "maxElevation", Source = route, ReportingType = ReportingValueType.Ft, Title = Resources.Elevation, Icon = "elevation", IsPro = true });
			Items.Add(new ReportingItem { PropertyName = "durationTime", Source = route, ReportingType = ReportingValueType.SourceTime, Title = Resources.Duration, Icon = "watch", IsPro = true });
			Items.Add(new ReportingItem { PropertyName = "averageSpeed", Source = route, ReportingType = ReportingValueType.SourceSpeed, Title = Resources.Speed, Icon = "speed", IsPro = true });

			SetNewIds();

			Spotlight = Items.FirstOrDefault(r => r.PropertyName == "distance");

			UpdateFilteredItems();

			CommonState.OnMessageSent(this, "reportRefreshed");
		}

		/// <summary>
		/// Builds the body report from two kinds of source: the model's Today object for the
		/// "Today"-class items, and the model itself for the goal and height items. The weight item
		/// at index 3 is the spotlight.
		/// </summary>
		public void InitBodyMetrics(BodyMetricsModel bodyMetricsModel)
		{
			Items.Clear();

			bodyMetricsModel.PropertyChanged += BodyMetrics_PropertyChanged;
			Items.Add(new ReportingItem { PropertyClass = "Today", PropertyName = "BMI", Source = bodyMetricsModel.Today, ReportingType = ReportingValueType.BMI, Title = "BMI", Icon = "weight" });
			// No PropertyClass here, because the source is the model itself, and it stays the same
			// when Today is replaced.
			Items.Add(new ReportingItem { PropertyName = "WeightGoalToGo", Source = bodyMetricsModel, ReportingType = ReportingValueType.WeightGoals, Title = Resources.Goals, Icon = "cup" });
			Items.Add(new ReportingItem { PropertyClass = "Today", PropertyName = "trend", Source = bodyMetricsModel.Today, ReportingType = ReportingValueType.Trend, Title = Resources.Change + " (" + Resources.Last + ")", Icon = "splits" });
			Items.Add(new ReportingItem { PropertyClass = "Today", PropertyName = "weight", Source = bodyMetricsModel.Today, ReportingType = ReportingValueType.Weight, Title = Resources.Weight, Icon = "weight" });
			Items.Add(new ReportingItem { PropertyName = "Height", Source = bodyMetricsModel, ReportingType = ReportingValueType.Height, Title = Resources.BodyHeight, Icon = "person" });

			SetNewIds();

			Spotlight = Items.FirstOrDefault(r => r.PropertyName == "weight");

			UpdateFilteredItems();

			CommonState.OnMessageSent(this, "reportRefreshed");
		}

		/// <summary>
		/// Rebinds Today-class items to the new Today object when the body model announces one. The
		/// sender check skips events from any other type.
		/// </summary>
		void BodyMetrics_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var model = sender as BodyMetricsModel;
			if (model != null && e.PropertyName == "Today")
			{
				foreach (var item in Items.Where(item => item.PropertyClass == "Today"))
					item.Source = model.Today;
			}
		}

		/// <summary>
		/// Builds the sensor report in four named groups, fills ItemsGrouped and picks stressAvg at
		/// index 1 as the spotlight.
		/// </summary>
		public void InitSensor(SensorDataModel sensor)
		{
			Items.Clear();

			sensor.PropertyChanged += Sensor_PropertyChanged;

			Items.Add(new ReportingItem { PropertyName = "stress", Source = sensor, ReportingType = ReportingValueType.F1, Title = Resources.Stress + "(max, %)", Icon = "speed", GroupName = Resources.Intensity });
			Items.Add(new ReportingItem { PropertyName = "stressAvg", Source = sensor, ReportingType = ReportingValueType.F1, Title = Resources.Stress + "(avg, %)", Icon = "speed", GroupName = Resources.Intensity });

			Items.Add(new ReportingItem { PropertyName = "turns", Source = sensor, ReportingType = ReportingValueType.SourceInt, Title = Resources.TurnCount, Icon = "sensor", GroupName = Resources.Turns });
			Items.Add(new ReportingItem { PropertyName = "TurnGMax", Source = sensor, ReportingType = ReportingValueType.F1, Title = Resources.Turns + "(max, G)", Icon = "speed", GroupName = Resources.Turns });
			Items.Add(new ReportingItem { PropertyName = "TurnGAvg", Source = sensor, ReportingType = ReportingValueType.F1, Title = Resources.Turns + "(avg, G)", Icon = "speed", GroupName = Resources.Turns });
			Items.Add(new ReportingItem { PropertyName = "travg", Source = sensor, ReportingType = ReportingValueType.F1, Title = "Average Radius", Icon = "splits", GroupName = Resources.Turns });

			Items.Add(new ReportingItem { PropertyName = "air", Source = sensor, ReportingType = ReportingValueType.SourceInt, Title = Resources.JumpCount, Icon = "airtime", GroupName = Resources.Jumps });
			Items.Add(new ReportingItem { PropertyName = "AirGMax", Source = sensor, ReportingType = ReportingValueType.F1, Title = Resources.Jumps + "(max, G)", Icon = "speed", GroupName = Resources.Jumps });
			// The three "Value" items read from sensor.Instance.Value, captured now.
			// Sensor_PropertyChanged fetches that object again on any sensor change.
			Items.Add(new ReportingItem { PropertyClass = "Value", PropertyName = "duration", Source = sensor.Instance.Value, ReportingType = ReportingValueType.SourcePreciseTime, Title = "Last airtime", Icon = "airtime", GroupName = Resources.Jumps });
			Items.Add(new ReportingItem { PropertyClass = "Value", PropertyName = "altitude", Source = sensor.Instance.Value, ReportingType = ReportingValueType.PreciseFt, Title = "Last air height", Icon = "elevationgain", GroupName = Resources.Jumps });
			Items.Add(new ReportingItem { PropertyClass = "Value", PropertyName = "GForce", Source = sensor.Instance.Value, ReportingType = ReportingValueType.F1, Title = "G-Force", Icon = "speed", GroupName = Resources.Jumps });

			Items.Add(new ReportingItem { PropertyName = "steps", Source = sensor, ReportingType = ReportingValueType.SourceInt, Title = Resources.StepsCount, Icon = "feet", GroupName = Resources.Other });

			SetNewIds();

			Spotlight = Items.FirstOrDefault(r => r.PropertyName == "stressAvg");

			UpdateFilteredItems();

			// GroupBy keeps the order in which each GroupName first appears. Here that gives
			// Intensity (2 items), Turns (4), Jumps (5) and Other (1). It is built from Items, so
			// unlike ItemsFiltered it includes the spotlight.
			var groups = Items.GroupBy(item => item.GroupName).Select(itemGroup => new ObservableGrouping<string, ReportingItem>(itemGroup.Key, itemGroup));
			ItemsGrouped = new ObservableCollection<ObservableGrouping<string, ReportingItem>>(groups);
			CommonState.OnMessageSent(this, "reportRefreshed");
		}

		/// <summary>
		/// Runs on every property change of the sensor model, whatever the name, and points each
		/// Value-class item at the current Instance.Value.
		/// </summary>
		void Sensor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var model = sender as SensorDataModel;
			if (model != null)
			{
				foreach (var item in Items.Where(item => item.PropertyClass == "Value"))
					item.Source = model.Instance.Value;
			}
		}

		/// <summary>
		/// Builds the same grouped layout from a sensors summary object: Intensity (2), Turns (3)
		/// and Jumps (2). It subscribes to nothing, so its items stay bound to the object passed
		/// in.
		/// </summary>
		public void InitSensorSummary(SensorsModel sensors)
		{
			Items.Clear();

			Items.Add(new ReportingItem { PropertyName = "stressMax", Source = sensors, ReportingType = ReportingValueType.F1, Title = Resources.Stress + "(max, %)", Icon = "speed", GroupName = Resources.Intensity });
			Items.Add(new ReportingItem { PropertyName = "stressAvg", Source = sensors, ReportingType = ReportingValueType.F1, Title = Resources.Stress + "(avg, %)", Icon = "speed", GroupName = Resources.Intensity });

			Items.Add(new ReportingItem { PropertyName = "TurnCount", Source = sensors, ReportingType = ReportingValueType.SourceInt, Title = Resources.TurnCount, Icon = "sensor", GroupName = Resources.Turns });
			Items.Add(new ReportingItem { PropertyName = "tgmax", Source = sensors, ReportingType = ReportingValueType.F1, Title = Resources.Turns + "(max, G)", Icon = "speed", GroupName = Resources.Turns });
			Items.Add(new ReportingItem { PropertyName = "tgavg", Source = sensors, ReportingType = ReportingValueType.F1, Title = Resources.Turns + "(avg, G)", Icon = "speed", GroupName = Resources.Turns });

			Items.Add(new ReportingItem { PropertyName = "AirCount", Source = sensors, ReportingType = ReportingValueType.SourceInt, Title = Resources.JumpCount, Icon = "airtime", GroupName = Resources.Jumps });
			Items.Add(new ReportingItem { PropertyName = "airgmax", Source = sensors, ReportingType = ReportingValueType.F1, Title = Resources.Jumps + "(max, G)", Icon = "speed", GroupName = Resources.Jumps });

			SetNewIds();

			Spotlight = Items.FirstOrDefault(r => r.PropertyName == "stressAvg");

			UpdateFilteredItems();

			var groups = Items.GroupBy(item => item.GroupName).Select(itemGroup => new ObservableGrouping<string, ReportingItem>(itemGroup.Key, itemGroup));
			ItemsGrouped = new ObservableCollection<ObservableGrouping<string, ReportingItem>>(groups);
			CommonState.OnMessageSent(this, "reportRefreshed");
		}

		/// <summary>
		/// Reacts only to a UserSummary change, and rebinds the UserSummary-class items to the team
		/// that raised it.
		/// </summary>
		void team_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "UserSummary")
			{
				var model = sender as Team;
				if (model != null)
				{
					foreach (var item in Items.Where(item => item.PropertyClass == "UserSummary"))
						item.Source = model.UserSummary;
				}
			}
		}

		/// <summary>
		/// Builds ItemsFiltered from Items, dropping the spotlight and any ReportingType that
		/// doesn't fit the current activity. The excluded types only appear in the Init layout, so
		/// for the other layouts the only item dropped is the spotlight.
		/// </summary>
		public void UpdateFilteredItems()
		{
			var excludedItems = new List<ReportingValueType>();
			// The activity type is read from the location data each time this runs, so the result
			// depends on the current activity, not the one active when the items were built.
			if (!ActivityTypeModel.AccelerometerActivitiesTypes.Contains(CommonState.LocationData.CurrentActivity.activityTypeId))
				excludedItems.Add(ReportingValueType.ActivityAirtime);

			if (!ActivityTypeModel.CyclingActivitiesTypes.Contains(CommonState.LocationData.CurrentActivity.activityTypeId))
				excludedItems.Add(ReportingValueType.Cadence);

			// calcMethod decides between Splits and Descents. At 0, Splits goes and Descents
			// stays. Otherwise Descents goes, and Splits also goes unless the activity type is in
			// SplitActivitiesTypes. For example, calcMethod 1 with a type outside that set leaves
			// neither.
			if (CommonState.LocationData.CurrentActivity.calcMethod == 0)
				excludedItems.Add(ReportingValueType.Splits);
			else
			{
				excludedItems.Add(ReportingValueType.Descents);
				if (!ActivityTypeModel.SplitActivitiesTypes.Contains(CommonState.LocationData.CurrentActivity.activityTypeId))
					excludedItems.Add(ReportingValueType.Splits);
			}

			// Compares by ReportId and not by ReportingType, because Init has two Distance items
			// and only the spotlighted one should drop out.
			var items = Items.Where(item => !excludedItems.Contains(item.ReportingType) && (Spotlight == null || item.ReportId != Spotlight.ReportId));
			if (items != null)
				ItemsFiltered = new ObservableCollection<ReportingItem>(items);
		}

		/// <summary>
		/// Passes a property name on to every item, for a change the items can't see themselves. An
		/// empty list does nothing.
		/// </summary>
		public void NotifyModelChanged(string property)
		{
			if (Items != null && Items.Count > 0)
			{
				foreach (var item in Items)
					item.NotifyPropertyChanged(property);
			}
		}

		/// <summary>
		/// Numbers items by their position, 0 to Count − 1, so ids are unique within one layout.
		/// They are valid only until Items next changes.
		/// </summary>
		void SetNewIds()
		{
			for (var i = 0; i < Items.Count; i++)
			{
				Items[i].ReportId = i;
			}
		}

		/// <summary>
		/// A lazily evaluated view that checks Items each time it is enumerated. From the Init
		/// layout it yields four items: today's Distance, TodayCalories, AverageSpeed and
		/// ElevationGain. Other layouts have no TodayMetrics items, so it is empty for them.
		/// </summary>
		public IEnumerable<ReportingItem> WearableSubset
		{
			get
			{
				return Items.Where(item =>
				{
					return (item.PropertyClass == "TodayMetrics") && (item.ReportingType == ReportingValueType.Distance || item.ReportingType == ReportingValueType.TodayCalories || item.ReportingType == ReportingValueType.AverageSpeed || item.ReportingType == ReportingValueType.ElevationGain);
				});
			}
		}

		/// <summary>
		/// Yields MaxSpeed plus Descents when calcMethod is 0, or Splits otherwise. This matches
		/// the choice UpdateFilteredItems makes. calcMethod is read on enumeration, not when the
		/// property is read.
		/// </summary>
		public IEnumerable<ReportingItem> WearableExtras
		{
			get
			{
				return Items.Where(item =>
				{
					return (item.PropertyClass == "TodayMetrics") && ((CommonState.LocationData.CurrentActivity.calcMethod == 0 ? item.ReportingType == ReportingValueType.Descents : item.ReportingType == ReportingValueType.Splits) || item.ReportingType == ReportingValueType.MaxSpeed);
				});
			}
		}

		/// <summary>
		/// Rebinds only the group whose LapSummary property changed. Any other property name leaves
		/// every item as it was.
		/// </summary>
		void LapSummary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ActivityMetrics")
			{
				foreach (var item in Items.Where(item => item.PropertyClass == "ActivityMetrics"))
					item.Source = CommonState.Account.LapSummary.ActivityMetrics;
			}
			else if (e.PropertyName == "TodayMetrics")
			{
				foreach (var item in Items.Where(item => item.PropertyClass == "TodayMetrics"))
					item.Source = CommonState.Account.LapSummary.TodayMetrics;
			}
		}
	}
}
