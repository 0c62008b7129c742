/*
 * Turns workout measurements and training-plan progress into localized spoken sentences and passes
 * them to an injected speech engine. GetPrettyDuration and GetPrettyPace render time values, and
 * the interval announcements reuse them. Distance and speed phrases choose miles or kilometres
 * from the shared CommonState.IsImperial flag. The announcement methods check
 * CommonState.Settings.IsSpeechOn first and return silently when it is off. SpeakActivity builds
 * one summary from distance, vertical, speed and the remaining-goal text from
 * RemainingActivityString, logging exceptions through Logger rather than rethrowing them.
 */
using BelroVik;
using System;
using System.Linq;
using Plugin.Settings;
namespace ElbeRio
{
	/// <summary>
	/// Glue class between models and voice engine. Allows to speak audio events.
	/// </summary>
	public class SpeechHelper
	{
		public bool IsEnabled { get; set; }
		/// <summary>
		/// Every spoken message in this class goes through SpeakLanguageOrDefault on this engine,
		/// so replacing it after construction redirects all later announcements.
		/// </summary>
		public ISpeak _speechEngine { get; set; }

		public SpeechHelper(ISpeak speechEngine)
		{
			_speechEngine = speechEngine;
		}

		/// <summary>
		/// Retrieves human readable duration
		/// </summary>
		/// <param name="duration">Duration object to convert to pretty string</param>
		/// <returns></returns>
		public string GetPrettyDuration(TimeSpan duration)
		{
			// Only non-zero components are appended, so a zero duration returns an empty string,
			// and a result without days starts with a space.
			var result = "";
			if (duration.Days > 0)
			{
				result = duration.Days + " " + ElbeRio.Properties.Resources.Days;
			}
			if (duration.Hours > 0)
			{
				result = result + " " +
						 duration.Hours + " " + ElbeRio.Properties.Resources.Hours;
			}
			if (duration.Minutes > 0)
			{
				result = result + " " +
						 duration.Minutes + " " + ElbeRio.Properties.Resources.Minutes;
			}
			// Seconds are kept only when the Hours component is zero, whatever the day count: 90
			// seconds gives minutes and seconds, while 1h 2m 5s drops the 5 seconds.
			if (duration.Seconds > 0 && duration.Hours < 1)
			{
				result = result + " " +
						 duration.Seconds + " " + ElbeRio.Properties.Resources.Seconds;
			}
			return result;
		}

		/// <summary>
		/// Retrieves pretty string from pace
		/// in form: 1 hour 2 minutes 3 seconds per mile/kilometer
		/// </summary>
		/// <param name="pace">Pace to convert</param>
		/// <returns></returns>
		public string GetPrettyPace(TimeSpan pace)
		{

			// Follows the same component rules as GetPrettyDuration but ignores days and adds a
			// trailing space to each part; a zero pace yields only the per-mile or per-kilometre
			// suffix.
			var result = "";
			if (pace.Hours > 0)
			{
				result = result + " " + pace.Hours + " " + ElbeRio.Properties.Resources.Hours + " ";
			}
			if (pace.Minutes > 0)
			{
				result = result + " " + pace.Minutes + " " + ElbeRio.Properties.Resources.Minutes + " ";
			}
			if (pace.Seconds > 0 && pace.Hours < 1)
			{
				result = result + " " + pace.Seconds + " " + ElbeRio.Properties.Resources.Seconds + " ";
			}
			// The unit suffix is always appended, so the pace text names the unit chosen by the
			// shared IsImperial flag.
			if (BelroVik.CommonState.IsImperial)
			{
				result = result + ElbeRio.Properties.Resources.PerMile;
			}
			else
			{
				result = result + ElbeRio.Properties.Resources.PerKilometer;
			}
			return result;
		}

		/// <summary>
		/// Generates human readable activity description:
		/// Pedestrian performed 3 miles for 2 hours with average speed of 10 minute miles
		/// </summary>
		/// <param name="activityMetrics">Complete activity metrics including name, type, vertical, distance, time and so on</param>
		/// <param name="lap">Lap with targets achieved and so on</param>
		/// <returns></returns>
		public string GetHumanReadableActivity(MetricsModel activityMetrics, Lap lap)
		{
			// Null inputs give an empty string; otherwise each part stays empty when its metric is
			// not positive, so an activity with no distance and no speed returns a single space.
			if (activityMetrics == null || lap == null) return "";

			string distance = "";
			string speed = "";

			//distance
			if (activityMetrics.Distance > 0)
			{
				// The converted distance is printed with one decimal, for example 3.456 becomes
				// 3.5, and is labelled miles or kilometres by the same flag used for conversion
				// display.
				var dist = MathHelper.ConvertDistance(activityMetrics.Distance);
				if (BelroVik.CommonState.IsImperial)
				{
					distance = string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.Distance, dist, ElbeRio.Properties.Resources.Miles);
				}
				else
				{
					distance = string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.Distance, dist, ElbeRio.Properties.Resources.Kilometers);
				}

			}

			speed = "";

			if (activityMetrics.AverageSpeed > 0)
			{
				double distSpeed = MathHelper.ConvertSpeed(activityMetrics.AverageSpeed);

				if (BelroVik.CommonState.IsImperial)
				{
					speed = string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.SpeedLong, distSpeed, ElbeRio.Properties.Resources.Mph);
				}
				else
				{
					speed = string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.SpeedLong, distSpeed, ElbeRio.Properties.Resources.Kmh);
				}

			}

			return string.Format("{0} {1}", distance, speed);
		}

		#region Speech

		public void Speak(string message)
		{
			// Engine exceptions are logged and swallowed here, so callers of Speak never see a
			// speech failure.
			try
			{
				_speechEngine.SpeakLanguageOrDefault(message);
			}
			catch (Exception exc)
			{
				Logger.WriteLine(exc);
			}
		}


		public void SpeakIntervalStart(Interval interval, IntervalSegment segment, IntervalAnnouncement announcement)
		{
			//not enabled
			if (BelroVik.CommonState.Settings.IsSpeechOn == false)
				return;
			string activityStartText = "";
			if (interval != null)
			{
				// ResourceManager.GetString returns null for a missing "Activity" plus id key, and
				// string.Format later renders that null as empty text.
				activityStartText = ElbeRio.Properties.Resources.ResourceManager.GetString("Activity" + interval.activityTypeId, ElbeRio.Properties.Resources.Culture);

				if (segment != null && segment.seqId > 0)
				{
					string segmentStartText = ElbeRio.Properties.Resources.Interval;
				}
			}

			string message = null;

			// Prepare and CurrentInterval require both interval and segment, and IntervalStarted
			// requires only segment; the remaining cases speak fixed resource phrases, and any
			// other enum value leaves message null so nothing is spoken.
			switch (announcement)
			{
				case IntervalAnnouncement.Prepare:
					if (interval == null || segment == null) return;
					PaceTypes intervalPaceType = segment.GetSegmentPaceType();
					// Any pace type other than High or Medium falls back to the low-pace phrase.
					var speedPhrase = ElbeRio.Properties.Resources.AtLowPace;
					if (intervalPaceType == PaceTypes.High)
					{
						speedPhrase = ElbeRio.Properties.Resources.AtHighPace;
					}
					else if (intervalPaceType == PaceTypes.Medium)
					{
						speedPhrase = ElbeRio.Properties.Resources.AtMedPace;
					}
					message = string.Format("{0} {1} {2}.", ElbeRio.Properties.Resources.PrepareFor, ElbeRio.Properties.Resources.NextInterval, speedPhrase);
					break;
				case IntervalAnnouncement.CurrentInterval:
					if (interval == null || segment == null) return;
					// Time segments describe their duration in seconds through GetPrettyDuration,
					// for example 90 giving minutes and seconds; every other interval type is
					// treated as distance-based.
					if (segment.intervalType == IntervalType.Time)
					{
						message = string.Format("{0} {1}. {2} {3}.", ElbeRio.Properties.Resources.NextInterval, GetPrettyDuration(TimeSpan.FromSeconds(segment.duration)), ElbeRio.Properties.Resources.TargetPace, GetPrettyPace(segment.paceTime));
					}
					else
					{
						//dist
						var distance = MathHelper.ConvertDistance(segment.distance);
						if (BelroVik.CommonState.IsImperial)
						{
							message = string.Format("{0} {1:F1} {2}. {3} {4}.", ElbeRio.Properties.Resources.NextInterval, distance, ElbeRio.Properties.Resources.Miles, ElbeRio.Properties.Resources.TargetPace, GetPrettyPace(segment.paceTime));
						}
						else
						{
							message = string.Format("{0} {1:F1} {2}. {3} {4}.", ElbeRio.Properties.Resources.NextInterval, distance, ElbeRio.Properties.Resources.Kilometers, ElbeRio.Properties.Resources.TargetPace, GetPrettyPace(segment.paceTime));
						}
					}
					break;
				case IntervalAnnouncement.SpeedUp:
					message = ElbeRio.Properties.Resources.SpeedUp;
					break;
				case IntervalAnnouncement.SlowDown:
					message = ElbeRio.Properties.Resources.SlowDown;
					break;
				case IntervalAnnouncement.IntervalStarted:
					if (segment == null) return;
					// Picks the pace phrase with the same High, Medium or low fallback rule as the
					// Prepare case.
					PaceTypes segmentPaceType = segment.GetSegmentPaceType();
					var speedText = ElbeRio.Properties.Resources.AtLowPace;
					if (segmentPaceType == PaceTypes.High)
					{
						speedText = ElbeRio.Properties.Resources.AtHighPace;
					}
					else if (segmentPaceType == PaceTypes.Medium)
					{
						speedText = ElbeRio.Properties.Resources.AtMedPace;
					}
					if (segment.intervalType == IntervalType.Time)
					{
						message = string.Format("{0}. {1} {2} {3}.", ElbeRio.Properties.Resources.IntervalStarted, activityStartText, GetPrettyDuration(TimeSpan.FromSeconds(segment.duration)), speedText);
					}
					else
					{
						//dist
						var distance = MathHelper.ConvertDistance(segment.distance);
						if (BelroVik.CommonState.IsImperial)
						{
							message = string.Format("{0}. {1} {2:F1} {3} {4}.", ElbeRio.Properties.Resources.IntervalStarted, activityStartText, distance, ElbeRio.Properties.Resources.Miles, speedText);
						}
						else
						{
							message = string.Format("{0}. {1} {2:F1} {3} {4}.", ElbeRio.Properties.Resources.IntervalStarted, activityStartText, distance, ElbeRio.Properties.Resources.Kilometers, speedText);
						}
					}

					break;
				case IntervalAnnouncement.IntervalCompleted:
					message = ElbeRio.Properties.Resources.IntervalComplete;
					break;
				case IntervalAnnouncement.KeepItUp:
					message = ElbeRio.Properties.Resources.KeepItUp;
					break;

			}

			// Routing through Speak means an engine failure during an interval announcement is
			// logged instead of propagating.
			if (!string.IsNullOrEmpty(message))
			{
				Speak(message);
			}
		}


		/// <summary>
		/// Returns without speaking for a null activity or when speech is off.
		/// </summary>
		public void SpeakActivityStart(ActivityType activity)
		{
			if (activity == null) return;

			//not enabled
			if (BelroVik.CommonState.Settings.IsSpeechOn == false)
				return;

			string message = ComposeActivityStart(activity);
			if (message != null)
			{
				// Calls the engine directly rather than through Speak, so an engine exception here
				// reaches the caller.
				_speechEngine.SpeakLanguageOrDefault(message);
			}
		}

		/// <summary>
		/// Static so the activity name can be composed without a SpeechHelper instance.
		/// </summary>
		public static string ComposeActivityStart(ActivityType activity)
		{
			if (activity == null) return null;

			var activityName = activity.activityName;
			try
			{
				// A failed or empty localized lookup leaves the raw activityName as the result.
				activityName = ElbeRio.Properties.Resources.ResourceManager.GetString("Activity" + activity.activityTypeId, ElbeRio.Properties.Resources.Culture);
			}
			catch
			{
			}
			if (string.IsNullOrEmpty(activityName))
			{
				activityName = activity.activityName;
			}
			//activity
			return string.Format("{0}", activityName);
		}

		public string RemainingActivityString
		{
			get
			{
				try
				{
					// Finds the plan item matching the current progress activity id; no match or a
					// completed item yields null, meaning nothing remaining to announce.
					var lastActivity = CommonState.Account.Training.Items.FirstOrDefault(p => p.id == CommonState.Account.Training.CurrentPlan.Progress.Current.activityId);
					if (lastActivity == null)
					{
						return null;
					}
					TrainingPackage lastProduct = CommonState.Account.Training.Packages.FirstOrDefault(p => p.productId == lastActivity.productId);
					if (lastActivity.IsComplete)
					{
						return null;
					}

					//if goals left not reached
					if (lastActivity.goalDist > 0)
					{
						// Remaining distance is the adjusted goal minus distance already covered,
						// gated by goalDist but computed from goalDistAdjusted.
						double goalDistance = MathHelper.ConvertDistance(lastActivity.goalDistAdjusted - CommonState.Account.Training.CurrentPlan.Progress.Current.distance);
						// A remainder that rounds to 0.0 at one decimal, such as 0.04, is
						// announced as the goal being very close instead of as a number.
						if (string.Format("{0:F1}", goalDistance) != "0.0")
						{
							if (BelroVik.CommonState.IsImperial)
							{
								return string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.Remaining, goalDistance, ElbeRio.Properties.Resources.Miles);
							}
							else
							{
								return string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.Remaining, goalDistance, ElbeRio.Properties.Resources.Kilometers);
							}
						}
						else
						{
							return ElbeRio.Properties.Resources.GoalVeryClose;
						}
					}
					else if (lastActivity.goalVert > 0)
					{
						// Vertical is used only when there is no positive distance goal;
						// ConvertVerticalKiloFormat returns text, which is inserted into the
						// sentence as it is.
						string goalVertical = MathHelper.ConvertVerticalKiloFormat(lastActivity.goalVert - CommonState.Account.Training.CurrentPlan.Progress.Current.vertical);
						if (string.Format("{0:F1}", goalVertical) != "0.0")
						{
							if (BelroVik.CommonState.IsImperial)
							{
								return string.Format("{0} {1:F0} {2}.", ElbeRio.Properties.Resources.Remaining, goalVertical, ElbeRio.Properties.Resources.Feet);
							}
							else
							{
								return string.Format("{0} {1:F0} {2}.", ElbeRio.Properties.Resources.Remaining, goalVertical, ElbeRio.Properties.Resources.Meters);
							}
						}
						else
						{
							return ElbeRio.Properties.Resources.GoalVeryClose;
						}
					}
				}
				catch (Exception exc)
				{
					Logger.WriteLine(exc);
				}
				// Reached when neither goal is positive or an exception was logged, so the caller
				// receives null.
				return null;
			}
		}

		/// <summary>
		/// Announces activity completion via speech in form of:
		/// Congratulations you have done pedestrian 3 miles 2kj vert with average pace 204kj/h. You have done the activity in 4 hours. Remaining distance to your goal 10 miles.
		/// </summary>
		/// <param name="activityMetrics">Metrics, activity type and user session entity</param>
		/// <param name="lap">Entity to retrieve target reached information</param>
		/// <returns>
		/// Spoken text
		/// </returns>
		public string SpeakActivity(MetricsModel activityMetrics, Lap lap)
		{
			try
			{
				//not enabled
				if (BelroVik.CommonState.Settings.IsSpeechOn == false)
					return null;

				// Both checks sit inside the try, so every early exit returns null rather than
				// throwing.
				if (activityMetrics == null || lap == null) return null;

				string congrats = null;
				// Any one of the four daily goals being achieved adds the congratulations phrase
				// to the front of the message.
				if (lap.IsTodayDistanceGoalAchieved ||
					lap.IsTodayRunGoalAchieved ||
					lap.IsTodayTimeGoalAchieved ||
					lap.IsTodayVertGoalAchieved)
				{
					congrats = ElbeRio.Properties.Resources.SpeechCongratulations;
				}

				string message = null;
				string distance = "";
				string vertical = "";
				string speed = "";
				string remaining = null;

				//distance
				if (activityMetrics.Distance > 0)
				{
					var dist = MathHelper.ConvertDistance(activityMetrics.Distance);
					if (BelroVik.CommonState.IsImperial)
					{
						distance = string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.Distance, dist, ElbeRio.Properties.Resources.Miles);
					}
					else
					{
						distance = string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.Distance, dist, ElbeRio.Properties.Resources.Kilometers);
					}

				}

				//vertical
				vertical = "";
				if (activityMetrics.Vertical > 0)
				{
					string dist = MathHelper.ConvertVerticalKiloFormat(activityMetrics.Vertical);
					if (BelroVik.CommonState.IsImperial)
					{
						vertical = string.Format("{0} {1} {2}.", ElbeRio.Properties.Resources.Vertical, dist, ElbeRio.Properties.Resources.Feet);
					}
					else
					{
						vertical = string.Format("{0} {1} {2}.", ElbeRio.Properties.Resources.Vertical, dist, ElbeRio.Properties.Resources.Meters);
					}

				}

				//speed depending on activity  method
				//speed
				speed = "";
				// Activities with calcMethod 0 report the lap's maximum speed, while others report
				// the metrics' average speed; in both cases a speed that is not positive leaves
				// the phrase empty.
				if (CommonState.LocationData.CurrentActivity != null && CommonState.LocationData.CurrentActivity.calcMethod == 0 && lap != null)
				{
					if (lap.MaxSpeed > 0)
					{
						double distSpeed = MathHelper.ConvertSpeed(lap.MaxSpeed);

						if (BelroVik.CommonState.IsImperial)
						{
							speed = string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.SpeedLong, distSpeed, ElbeRio.Properties.Resources.Mph);
						}
						else
						{
							speed = string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.SpeedLong, distSpeed, ElbeRio.Properties.Resources.Kmh);
						}

					}
				}
				else
				{
					if (activityMetrics.AverageSpeed > 0)
					{
						double distSpeed = MathHelper.ConvertSpeed(activityMetrics.AverageSpeed);

						if (BelroVik.CommonState.IsImperial)
						{
							speed = string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.SpeedLong, distSpeed, ElbeRio.Properties.Resources.Mph);
						}
						else
						{
							speed = string.Format("{0} {1:F1} {2}.", ElbeRio.Properties.Resources.SpeedLong, distSpeed, ElbeRio.Properties.Resources.Kmh);
						}

					}
				}

				remaining = null;
				// The remaining-goal text is only looked up when the whole training-plan chain is
				// present and the current activity is not yet complete.
				if (CommonState.Account.Training != null && CommonState.Account.Training.IsTrainingInProgress && CommonState.Account.Training.CurrentPlan != null && CommonState.Account.Training.CurrentPlan.Progress != null && CommonState.Account.Training.CurrentPlan.Progress.Current != null && CommonState.Account.Training.CurrentPlan.Progress.Current.IsActivityComplete == false)
				{
					remaining = RemainingActivityString;
				}
				// The statistics sentence is spoken when a goal was achieved or nothing remains;
				// otherwise only the remaining text is spoken. For example, with no goal reached
				// and "Remaining 2.5 miles." pending, just that sentence is said.
				if (string.IsNullOrEmpty(congrats) == false || string.IsNullOrEmpty(remaining) == true)
				{
					//activity/distance
					//base distance
					if (CommonState.LocationData.CurrentActivity != null && CommonState.LocationData.CurrentActivity.calcMethod == 0 && string.IsNullOrEmpty(vertical) == false)
					{
						message = string.Format("{0} {1} {2} {3}", congrats, vertical, distance, speed);
					}
					else
					{
						message = string.Format("{0} {1} {2}", congrats, distance, speed);
					}
				}
				else
				{
					message = string.Format(remaining);
				}
				// The same text that is spoken is returned, so callers can display or log exactly
				// what was announced.
				_speechEngine.SpeakLanguageOrDefault(message);
				return message;
			}
			catch (Exception exc)
			{
				Logger.WriteLine(exc);
			}
			return null;
		}

		#endregion
	}
}
