/*
 * Formats values into short user-facing text: relative durations and dates, property names pulled
 * from lambda expressions, and hashtag-style share messages for an activity, a day's summary or a
 * route, which can then be posted to Twitter. The message builders all start from the app's short
 * name as a hashtag, read global state from CommonState (unit system, current activity, account
 * laps, snow reports) and convert units through MathHelper, so their output follows whatever unit
 * setting is active at call time. Each message builder and the posting method catch every
 * exception, log it through Logger, and return a fallback instead of throwing. PostTwitterAsync
 * caches its authorizer in SharedState, so the credentials are read from the profile only on a
 * post that finds none cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using LinqToTwitter;

namespace BelroVik
{
	public class Helpers
	{
        /// <summary>
        /// We are attempting to present a friendlier duration to the user.
        /// If you have been doing an activity for over 24 hours then you will see days etc.
        /// </summary>
        /// <returns>The pretty duration.</returns>
        /// <param name="duration">Duration.</param>
        public static string GetPrettyDuration(TimeSpan duration)
        {
            // Parts are appended in days, hours, minutes, seconds order and zero parts are
            // skipped, so a zero or negative duration yields an empty string.
            string str = "";
            if (duration.Days > 0)
            {
                str = string.Format("{0} days", duration.Days);
            }
            // Every part after days starts with a space, so without days the result begins with a
            // space: 0 d 0 h 3 m 20 s gives " 3 minutes 20 seconds".
            if (duration.Hours > 0)
            {
                str += string.Format(" {0} hours", duration.Hours);
            }
			if (duration.Minutes > 0)
			{
				str += string.Format(" {0} minutes", duration.Minutes);
			}

			// Only display seconds if we don't have hours otherwise it gets messy.
			if (duration.Seconds > 0 && duration.Hours < 1)
			{
				str += string.Format(" {0} seconds", duration.Seconds);
			}

            return str;
        }

        /// <summary>
        /// We are attempting to present a friendlier relative date to the user.
        /// Dates older than 31 days or in the future give null.
        /// </summary>
        /// <returns>The pretty date.</returns>
        /// <param name="d">Date.</param>
        public static string GetPrettyDate(DateTimeOffset d)
        {
            // The casts truncate toward zero, so a date 23 h 59 m ago gives dayDiff 0 and secDiff
            // 86340, and only a date at least a full day ahead makes dayDiff negative.
            TimeSpan s = DateTimeOffset.Now.Subtract(d);
            int dayDiff = (int)s.TotalDays;
            int secDiff = (int)s.TotalSeconds;

            if (dayDiff < 0 || dayDiff >= 31)
            {
                return null;
            }

            // Same-day thresholds step from seconds to minutes to hours: 150 s gives
            // Math.Floor(2.5) = "2 minutes ago", 5000 s gives "1 hour ago", and 10000 s gives
            // Math.Floor(2.78) = "2 hours ago".
            if (dayDiff == 0)
            {
                if (secDiff < 60)
                {
                    return "just now";
                }
                if (secDiff < 120)
                {
                  return "1 minute ago";
                }
                if (secDiff < 3600)
                {
                  return String.Format("{0} minutes ago",
                              Math.Floor((double)secDiff / 60));
                }
                if (secDiff < 7200)
                {
                  return "1 hour ago";
                }
                if (secDiff < 86400)
                {
                  return String.Format("{0} hours ago",
                              Math.Floor((double)secDiff / 3600));
                }
            }
            if (dayDiff == 1)
            {
                return "yesterday";
            }

            // Two to six days report the whole day count, e.g. dayDiff 4 gives "4 days ago".
            if (dayDiff < 7)
            {
              return String.Format("{0} days ago",
                  dayDiff);
            }

            // Weeks round up, so dayDiff 7 gives "1 weeks ago", 10 gives Math.Ceiling(1.43) = "2
            // weeks ago", and 30 gives "5 weeks ago".
            if (dayDiff < 31)
            {
              return String.Format("{0} weeks ago",
                Math.Ceiling((double)dayDiff / 7));
            }
                
           return null;
        }

        /// <summary>
        /// Returns property name given expression. 
        /// Use this as follows:
        /// 
        /// var name = Helpers.GetPropertyName(() => MyProperty);
        /// 
        /// http://stackoverflow.com/questions/444221/how-can-i-specify-a-property-name-in-c-sharp-without-hardcoding
        /// </summary>
        /// <returns>The property name.</returns>
        /// <param name="expression">Expression.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static string GetPropertyName<T>(Expression<Func<T>> expression)
        {
            // A plain property or field access arrives as a MemberExpression body.
            var memberExpr = expression.Body as MemberExpression;

            // When the lambda's result is converted, the body is a UnaryExpression wrapping the
            // member access, so its Operand is unwrapped; any other body shape throws
            // InvalidCastException here.
            if (memberExpr == null)
            {
                memberExpr = (MemberExpression)((UnaryExpression)expression.Body).Operand;
            }
            return memberExpr.Member.Name;
        }

        /// <summary>
        /// Returns property name given expression. 
        /// Use this as follows:
        /// 
        /// var name = Helpers.GetPropertyName<ClassName>(p => p.SomeProperty);
        /// </summary>
        /// <returns>The property name.</returns>
        /// <param name="expression">Expression.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static string GetPropertyName<T>(Expression<Func<T, object>> expression)
        {
            var memberExpr = expression.Body as MemberExpression;

            // This overload's lambda returns object, so a value-type property such as an int
            // arrives boxed inside a Convert UnaryExpression and takes this branch; a method call
            // or constant body throws InvalidCastException.
            if (memberExpr == null)
            {
                memberExpr = (MemberExpression)((UnaryExpression)expression.Body).Operand;
            }
            return memberExpr.Member.Name;
        }

        /// <summary>
        /// Builds "#App #ActivityName stats hh:mm:ss website" from one activity's metrics. The
        /// activity tag is the resource named "Activity" plus the type id with spaces removed so it
        /// stays one hashtag, and it is left out when the resource is missing or empty. calcMethod
        /// 1 adds average speed and distance, 0 adds average speed and vertical, and any other
        /// value adds no stats. With null metrics the activity block is skipped too, leaving only
        /// the app tag and website.
        /// </summary>
        public static string ComposeSocialActivityMessage(MetricsModel activityMetrics, ActivityType activity)
        {
            string msg = "#" + CommonState.shortAppName;

            try
            {
                if (activityMetrics != null && activity != null)
                {
                    var activityName = ElbeRio.Properties.Resources.ResourceManager.GetString("Activity" + activity.activityTypeId);
                    if (!string.IsNullOrEmpty(activityName))
                    {
                        msg = msg + " #" + activityName.Replace(" ", "");
                    }

                    if (activity.calcMethod == 1)
                    {
                        // Example in metric units: AverageSpeed 5 and Distance 12000 convert to 18
                        // and 12, appending " 18.0kmh/12.0km".
                        var speed = MathHelper.ConvertSpeed(activityMetrics.AverageSpeed);
                        var dist = MathHelper.ConvertDistance(activityMetrics.Distance);
                        if (CommonState.IsImperial)
                        {
                            msg += string.Format(" {0:F1}mph/{1:F1}mi", speed, dist);
                        }
                        else
                        {
                            msg += string.Format(" {0:F1}kmh/{1:F1}km", speed, dist);
                        }

                    } else if (activity.calcMethod == 0)
                    {
                        var speed = MathHelper.ConvertSpeed(activityMetrics.AverageSpeed);
                        var vertical = MathHelper.ConvertVerticalKiloFormat(activityMetrics.Vertical);

                        if (CommonState.IsImperial)
                        {
                            msg += string.Format(" {0:F1}mph/{1}ft", speed, vertical);
                        }
                        else
                        {
                            msg += string.Format(" {0:F1}kmh/{1}m", speed, vertical);
                        }

                    }
                }

                if (activityMetrics != null)
                {
                    // The colons are escaped because a custom TimeSpan format string rejects
                    // unescaped colons; hh prints the Hours component.
                    return string.Format("{0} {1:hh\\:mm\\:ss} {2}",
                        msg,
                        activityMetrics.Duration,
                        CommonState.webSite);
                }
                else
                {
                    return string.Format("{0} {1}",
                    msg,
                    CommonState.webSite);
                }
            } catch (Exception ex)
            {
                // On failure the message keeps whatever tags were appended before the exception
                // and falls through to the app-tag plus website form, without the duration.
                Logger.WriteLine(ex);
            }

            return string.Format("{0} {1}", 
                                             msg,
                                             CommonState.webSite);
				
        }

        /// <summary>
        /// Builds the share text for a day's summary or, with a null summary, for the current
        /// moment. Tags are added in order app, resort, activity; stats are added only when the day
        /// has exactly one distinct activity, and the day's total duration only when a summary is
        /// given.
        /// </summary>
        public async static Task<string> ComposeSocialSummaryMessageAsync(LapDailySummary summary)
        {
			string msg = "#" + CommonState.shortAppName;

            try
            {
				// If summary is null then we are trying to use the current resort this usually 
                // happens when people are sharing pictures
                if (summary != null)
                {
                    
                    // ConvertResortIdToName returns an empty string for an unknown id, which skips
                    // the resort tag.
                    var resortName = MathHelper.ConvertResortIdToName(summary.resortId);                
                    if (!string.IsNullOrEmpty(resortName))
                    {
                        msg = msg + " #" + resortName.Replace(" ", "");
                    }
                }
                else
                {
                    // Without a summary the resort comes from the snow report view model's
                    // proximity lookup; a resortId of 0 or an empty name leaves the tag out.
                    var sr = CommonState.SnowReportViewModel.GetProximityResort();
                    if (sr != null && sr.resortId != 0 && !string.IsNullOrEmpty(sr.resortName))
                    {
                        msg = msg + " #" + sr.resortName.Replace(" ", "");
                    }
                }

                ActivityType activity = null;
                // We are currently doing an activity lets find it's type and display it.
                if (CommonState.LocationData.CurrentActivity != null && (summary == null || summary.runDate == DateTimeOffset.Now.Date))
                {
                    activity = CommonState.LocationData.CurrentActivity;
                    var activityName = ElbeRio.Properties.Resources.ResourceManager.GetString("Activity" + activity.activityTypeId);
                    if (!string.IsNullOrEmpty(activityName))
                    {
                        msg = msg + " #" + activityName.Replace(" ", "");
                    }
                }

				if (summary != null)
				{
					var activities = summary.SummaryActivityTypes;

					// Usually happens when people are sharing pictures
					if (activities == null || activities.Count == 0)
					{
						// Attempt to find the activities
                        var dayLaps = CommonState.Account.LapSummary.LapDetails.Where(l => l.activityTime.Date == summary.runDate);

						// The list is rebuilt from the account's laps whose activityTime date
						// matches the run date, keeping the first occurrence of each
						// activityTypeId and skipping ids that GetActivityById does not resolve.
						if (dayLaps != null)
						{
							activities = new List<ActivityType>();

							foreach (var lap in dayLaps)
							{
								var actTypeId = lap.activityType;
								var lapActivity = ActivityTypeModel.GetActivityById(actTypeId);

								if (lapActivity != null && !activities.Any(a => a.activityTypeId == lapActivity.activityTypeId))
								{
									activities.Add(lapActivity);
								}
							}
						}
					}

					if (activities != null && activities.Count > 0)
					{
						// Only when no activity tag was added above does the day's list supply
						// one, taking the recorded activity on today's date and otherwise the last
						// entry; laps of types 3, 5, 3 give the list [3, 5] and tag type 5.
						if (activity == null)
						{
							if (summary.runDate == DateTimeOffset.Now.Date && CommonState.LocationData.CurrentActivity != null)
							{
								activity = CommonState.LocationData.CurrentActivity;
							}
							else
							{
								activity = activities.Last();
							}

							if (activity != null)
							{
								var activityName = ElbeRio.Properties.Resources.ResourceManager.GetString("Activity" + activity.activityTypeId);
								if (!string.IsNullOrEmpty(activityName))
								{
									msg = msg + " #" + activityName.Replace(" ", "");
								}
							}
						}

						// With two or more distinct activities no stats are appended. calcMethod 1
						// uses the day's average speed and distance, while calcMethod 0 uses the
						// day's maximum speed and vertical, unlike ComposeSocialActivityMessage
						// which uses average speed there.
						if (activities.Count == 1)
						{
							if (activities[0].calcMethod == 1)
							{
								var speed = MathHelper.ConvertSpeed(summary.AverageSpeed);
								var dist = MathHelper.ConvertDistance(summary.distance);
								if (CommonState.IsImperial)
								{
									msg += string.Format(" {0:F1}mph/{1:F1}mi", speed, dist);
								}
								else
								{
									msg += string.Format(" {0:F1}kmh/{1:F1}km", speed, dist);
								}

							}
							else if (activities[0].calcMethod == 0)
							{
								var speed = MathHelper.ConvertSpeed(summary.MaxSpeed);
								var vertical = MathHelper.ConvertVerticalKiloFormat(summary.vertical);

								if (CommonState.IsImperial)
								{
									msg += string.Format(" {0:F1}mph/{1}ft", speed, vertical);
								}
								else
								{
									msg += string.Format(" {0:F1}kmh/{1}m", speed, vertical);
								}

							}
						}
					}
				}
                                        
				if (summary == null)
				{
					return string.Format("{0} {1}",
						 msg,
						 CommonState.webSite);
				}

				// dayActivityTotalDuration is read as seconds, e.g. 5400 prints as 01:30:00.
				return string.Format("{0} {1:hh\\:mm\\:ss} {2}",
						 msg,
						 TimeSpan.FromSeconds(summary.dayActivityTotalDuration),
						 CommonState.webSite);
            }
			catch (Exception ex)
			{
                Logger.WriteLine(ex);
			}
	                        
			// After an exception the partial message is returned without the duration or website.
			return msg;
		}

		/// <summary>
		/// Returns "#App stats hh:mm:ss url" for a saved route, using the route's own web address
		/// in place of the app website. It returns null for a null route, an empty id, a null
		/// webSiteUrl, or any exception, such as one from a null activityType.
		/// </summary>
		public static string ComposeSocialRouteMessage(Route route)
		{
			if (route == null || string.IsNullOrEmpty(route.id))
			{
				return null;
			}

			string msg = "#" + CommonState.shortAppName;

			try
			{                
                // calcMethod 1 shows only distance and calcMethod 0 only elevation gain, with no
                // speed; in metric a distance of 42195 gives " 42.2km".
                if (route.activityType.calcMethod == 1)
                {
                    var dist = MathHelper.ConvertDistance(route.distance);
                    if (CommonState.IsImperial)
                    {
                        msg += string.Format(" {0:F1}mi", dist);
                    }
                    else
                    {
                        msg += string.Format(" {0:F1}km", dist);
                    }
                }
                else if (route.activityType.calcMethod == 0)
                {
                    var vertical = MathHelper.ConvertVerticalKiloFormat(route.elevationGain);
                    if (CommonState.IsImperial)
                    {
                        msg += string.Format(" {0}ft", vertical);
                    }
                    else
                    {
                        msg += string.Format(" {0}m", vertical);
                    }
                }

                var url = route.webSiteUrl;
                if (url != null)
                {
                    return string.Format("{0} {1:hh\\:mm\\:ss} {2}",
                        msg,
                        route.durationTime,
                        url);
                }
                                                        
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }

            return null;
		}

        /// <summary>
        /// Same text as ComposeSocialRouteMessage without the URL, so a route with no webSiteUrl
        /// still gets a message; null comes back only for a null route, an empty id, or an
        /// exception.
        /// </summary>
        public static string ComposeSocialRouteMessageShort(Route route)
        {
			if (route == null || string.IsNullOrEmpty(route.id))
			{
				return null;
			}

			string msg = "#" + CommonState.shortAppName;

			try
			{                
                if (route.activityType.calcMethod == 1)
                {
                    var dist = MathHelper.ConvertDistance(route.distance);
                    if (CommonState.IsImperial)
                    {
                        msg += string.Format(" {0:F1}mi", dist);
                    }
                    else
                    {
                        msg += string.Format(" {0:F1}km", dist);
                    }
                }
                else if (route.activityType.calcMethod == 0)
                {
                    var vertical = MathHelper.ConvertVerticalKiloFormat(route.elevationGain);
                    if (CommonState.IsImperial)
                    {
                        msg += string.Format(" {0}ft", vertical);
                    }
                    else
                    {
                        msg += string.Format(" {0}m", vertical);
                    }
                }

                return string.Format("{0} {1:hh\\:mm\\:ss}",
                                             msg,
                                             route.durationTime);
                                                      
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }

            return null;
        }

        /// <summary>
        /// Posts the message as a tweet; a null or empty message does nothing, and any exception is
        /// logged and swallowed so callers never see one.
        /// </summary>
        public static async Task PostTwitterAsync(string message, byte[] image)
        {
            try
            {
                if (!string.IsNullOrEmpty(message))
                {
                    // The authorizer is built from the consumer keys in CommonState and the user's
                    // stored token, secret, screen name and id, then cached in
                    // SharedState.Authorizer; later posts reuse the cached one and do not reread
                    // the profile.
                    if (SharedState.Authorizer == null)
                    {
                        var auth = new SingleUserAuthorizer
                        {
                            CredentialStore = new InMemoryCredentialStore
                            {
                                ConsumerKey = CommonState.twitterConsumerKey,
                                ConsumerSecret = CommonState.twitterConsumerSecret,
                                OAuthToken = CommonState.Account.UserProfile.twitterToken,
                                OAuthTokenSecret = CommonState.Account.UserProfile.twitterSecret,
                                ScreenName = CommonState.Account.UserProfile.twitter,
                                UserID = (ulong)CommonState.Account.UserProfile.twitterUserId
                            }
                        };

                        SharedState.Authorizer = auth;
                    }

                    // A new TwitterContext wraps the shared authorizer on every post.
                    var twitterCtx = new TwitterContext(SharedState.Authorizer);

                    if (image == null || image.Length == 0)
                    {
                        await twitterCtx.TweetAsync(message);
                    }
                    else
                    {
                        await twitterCtx.TweetAsync(message);
                    }
                }
            } catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

	}
}
