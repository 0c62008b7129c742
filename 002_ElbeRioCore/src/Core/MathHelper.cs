/*
 * Converts stored measurements into the user's chosen unit system and back, labels those units,
 * and computes fitness and geographic figures. Most inputs are in SI form: distances and vertical
 * in meters, speeds in meters per second, weight in kilograms and height in meters. The unit
 * system is read from CommonState on every call; the unit labels check CurrentUnits, distance and
 * speed check IsImperial and then the nautical case, and everything else branches only on
 * IsImperial with no nautical case. The fitness formulas, haversine distance and midpoint work on
 * plain numbers and ignore the unit setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelroVik
{
	public class MathHelper
	{
        public static string UnitSpeedMetric = "km/h";
		public static string UnitSpeedImperial = "mph";
		public static string UnitSpeedNautical = "kn";

		public static string UnitDistanceMetric = "km";
		public static string UnitDistanceImperial = "mi";
		public static string UnitDistanceNautical = "nmi";

		public static string UnitPaceMetric = "min/km";
		public static string UnitPaceImperial = "min/mi";
		public static string UnitPaceNautical = "min/nmi";

		/// <summary>
		/// Height bounds in meters and weight bounds in kilograms, the same units the height and
		/// weight methods below use.
		/// </summary>
		public static double MAX_BODY_HEIGHT = 2.8;
		public static double MIN_BODY_HEIGHT = 0.78;
		public static double MAX_BODY_WEIGHT = 200.0;
		public static double MIN_BODY_WEIGHT = 28.0;

		/// <summary>
		/// Standard gravity in m/s², the divisor in ConvertToG.
		/// </summary>
		public static double GRAVITY = 9.80665;

		/// <summary>
		/// Any CurrentUnits value other than the three handled ones falls back to the metric label;
		/// DistanceUnits and PaceUnits follow the same pattern.
		/// </summary>
		public static string SpeedUnits
		{
			get
			{
                if (CommonState.CurrentUnits == MeasurementUnits.Metric)
				{
					return UnitSpeedMetric;
                }
                else if (CommonState.CurrentUnits == MeasurementUnits.Imperial)
				{
					return UnitSpeedImperial;
                }
                else if (CommonState.CurrentUnits == MeasurementUnits.Nautical)
				{
					return UnitSpeedNautical;
				}


                return UnitSpeedMetric;
            }
		}

		public static string DistanceUnits
		{
			get
			{
				if (CommonState.CurrentUnits == MeasurementUnits.Metric)
				{
					return UnitDistanceMetric;
				}
				else if (CommonState.CurrentUnits == MeasurementUnits.Imperial)
				{
					return UnitDistanceImperial;
				}
                else if (CommonState.CurrentUnits == MeasurementUnits.Nautical)
				{
					return UnitDistanceNautical;
				}

                return UnitDistanceMetric;
			}
		}

		public static string PaceUnits
		{
			get
			{
				if (CommonState.CurrentUnits == MeasurementUnits.Metric)
				{
					return UnitPaceMetric;
				}
				else if (CommonState.CurrentUnits == MeasurementUnits.Imperial)
				{
					return UnitPaceImperial;
				}
                else if (CommonState.CurrentUnits == MeasurementUnits.Nautical)
				{
					return UnitPaceNautical;
				}

                return UnitPaceMetric;
			}
		}

        /// <summary>
        /// Meters to miles, nautical miles or kilometers; 5000 becomes 3.107, 2.700 or 5.
        /// </summary>
        public static double ConvertDistance(double arg)
        {
            if (CommonState.IsImperial)
            {
                return 0.000621371192 * arg;
            }

            if (CommonState.CurrentUnits == MeasurementUnits.Nautical)
            {
                return arg / 1852.0;
            }

            return 0.001 * arg;
        }

        /// <summary>
        /// Meters per second to mph, knots or km/h; 10 becomes 22.37, 19.44 or 36.
        /// </summary>
        public static double ConvertSpeed(double arg)
        {
            if (CommonState.IsImperial)
            {
                return arg * 2.23693629;
            }

            if (CommonState.CurrentUnits == MeasurementUnits.Nautical)
            {
                return arg * 3.6 / 1.852;
            }

            return arg * 3.6;
        }

        /// <summary>
        /// Kilograms to pounds for imperial, with ConvertWeightToKg applying the inverse factor, so
        /// 70 kg becomes 154.32 lbs and back to 70.
        /// </summary>
        public static double ConvertWeight(double arg)
        {
            if (CommonState.IsImperial)
            {
                return arg * 2.20462262;
            }

            return arg;
        }

		public static double ConvertWeightToKg(double weightInCurrentUserUnits)
		{
			if (CommonState.IsImperial)
			{
				return weightInCurrentUserUnits * 0.45359237;
			}

			return weightInCurrentUserUnits;
		}

        /// <summary>
        /// Example: MET 8, weight 70 and duration 60 give 8 × 1.75 × 70 / 200 × 60 / 60 = 4.9.
        /// </summary>
        public static double CalculateCalories(double MET, double weight, double duration)
        {
            //
            // CALORIES (C) = MET * 1.75 * WEIGHT (kg) / 200 * duration/60
            //
			double C = MET * 1.75 * weight / 200.0 * duration / 60.0;

            return C;
        }

        public static double CalculateBMI(double weight, double height, bool isFemale = false)
        {
            // A zero height is replaced by the average for the sex so the division never uses
            // zero; 70 kg at 1.75 m gives 22.86.
            if (height == 0)
            {
                height = GetAverageHeight(isFemale);
            }

            //BMI = kg/m².
            //tells you whether you are a healthy weight for your height
            double a = weight / (height * height);
            return a;
        }

        public static double GetAverageHeight(bool isFemale)
        {
            if (isFemale)
            {
                // Height is meters
                return 1.61;
            } else
            {
                return 1.74;
            }
        }

		/// <summary>
		/// Height in meters is converted to inches and measured from 60 inches: 1.80 m is 70.87 in,
		/// giving 50 + 2.3 × 10.87 = 75.0 for a man and 70.5 for a woman, and heights under 1.524 m
		/// fall below the base value.
		/// </summary>
		public static double GetDevineWeight(bool isFemale, double height)
		{
			double val = 0.0;

			if (isFemale)
			{
				val = 45.5 + 2.3 * ((((height * 39.3700787)) - 60));

			}
			else
			{
				val = 50 + 2.3 * ((((height * 39.3700787) - 60)));
			}

			return val;
		}

		/// <summary>
		/// Same inch offset as GetDevineWeight with other constants; 1.80 m gives 48 + 2.7 × 10.87
		/// = 77.35 for a man and 45 + 2.3 × 10.87 = 70.0 for a woman.
		/// </summary>
		public static double GetHamwiWeight(bool isFemale, double height)
		{
			double val = 0.0;

			if (isFemale)
			{
				val = 45 + 2.3 * ((((height * 39.3700787)) - 60));

			}
			else
			{
				val = 48.0 + 2.7 * ((((height * 39.3700787) - 60)));
			}

			return val;
		}

        public static double GetAverageWeight(bool isFemale)
        {
            if (isFemale)
            {
                return 62;
            }
            else
            {
                return 72;
            }
        }

        public static double ToRadians(double angle)
        {
          return (Math.PI / 180.0) * angle;
        }

        /// <summary>
        /// Writes a running total of haversine meters into each element's Distance, starting after
        /// the first, whose Distance is left as it was; points 100 m and then 50 m apart get 100
        /// and 150. Null or fewer than two locations return the input unchanged, and the sequence
        /// is enumerated once for Count and again for ToArray.
        /// </summary>
        public static IEnumerable<TrackingLocation> RecalculateDistance(IEnumerable<TrackingLocation> locations)
        {
            if (locations != null && locations.Count() > 1)
            {
                // Reset distances
                var locs = locations.ToArray();
                var prevLocation = locs.First();
                double dist = 0.0;
                for (var i = 1; i < locs.Length; i++)
                {
                    var l = locs[i];
                    dist += Math.Abs(MathHelper.CalculateDistance(prevLocation.Latitude, prevLocation.Longitude, l.Latitude, l.Longitude));
                    locs[i].Distance = dist;
                    prevLocation = l;
                }

                return locs;
            } 
                                    
            return locations;
        }

		/// <summary>
		/// Calculates the dist from current lat and long and saved lat and long values
		/// </summary>
		/// <returns>The dist.</returns>
		/// <param name="prevLat">Previous lat.</param>
		/// <param name="prevLong">Previous long.</param>
		/// <param name="currLat">Curr lat.</param>
        /// <param name="currLong">Curr long.</param>
        public static double CalculateDistance(double prevLat, double prevLong, double currLat, double currLong)
		{
			////haversine formula
			//http://www.movable-type.co.uk/scripts/latlong.html
			//R = earth’s radius (mean radius = 6,371km)
			//Δlat = lat2− lat1
			//Δlong = long2− long1
			//a = sin²(Δlat/2) + cos(lat1).cos(lat2).sin²(Δlong/2)
			//c = 2.atan2(√a, √(1−a))
			//d = R.c
			double degToRad = Math.PI / 180;
			// Example: one degree of latitude along a meridian gives c = π/180, so 6371 × 0.017453
			// × 1000 ≈ 111,195 meters.
			double earthRadiusKm = 6371;
			double lat1 = prevLat * degToRad;
			double lon1 = prevLong * degToRad;
			double lat2 = currLat * degToRad;
			double lon2 = currLong * degToRad;

			double dLat = lat2 - lat1;
			double dLon = lon2 - lon1;

			double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1.0 - a));

			// The kilometer result is multiplied by 1000, so callers receive meters.
			return earthRadiusKm * c * 1000;
		}

        /// <summary>
        /// These labels follow IsImperial only: ft or m here, then the inch mark or cm, and lbs or
        /// kg.
        /// </summary>
        public static string GetMetersUnits()
        {
            if (CommonState.IsImperial)
            {
                return "ft";
            }

            return "m";
        }

        public static string GetSpeedUnits()
        {
            return SpeedUnits;
        }

        public static string GetInchesUnit()
        {
            if (CommonState.IsImperial)
            {
                return "\"";
            }

            return "cm";
        }

        public static string GetDistanceUnit()
        {
            return DistanceUnits;
        }

        public static string GetWeightUnit()
        {
            if (CommonState.IsImperial)
            {
                return "lbs";
            }

            return "kg";
        }

        /// <summary>
        /// Centimeters to inches for imperial; ConvertInches goes the other way for metric, and
        /// each returns the value unchanged in the unit it already matches.
        /// </summary>
        public static double ConvertCm(double value)
        {
            if (CommonState.IsImperial)
            {
                return value / 2.54;
            }
            return value;
        }

        /// <summary>
        /// Meters to inches or centimeters; 1.80 becomes 70.87 or 180.
        /// </summary>
        public static double ConvertHeight(double meters)
		{
			if (CommonState.IsImperial)
			{
                return meters * 39.3700787;
			}

            return meters * 100;
		}

		/// <summary>
		/// Imperial splits total feet into whole feet and the remainder times 12 as inches: 1.80 m
		/// is 5.906 ft, and 10.87 rounds under F0, printing 5'11"; metric prints 180cm.
		/// </summary>
		public static string GetHeightString(double meters)
		{
			if (CommonState.IsImperial)
			{
                var f = meters * 3.2808399;
				return string.Format("{0:F0}'{1:F0}\"", Math.Floor(f), (f - Math.Floor(f)) * 12);
			}

            return string.Format("{0:F0}cm", meters * 100);
		}

        /// <summary>
        /// Same split as GetHeightString but unrounded, [5, 10.87] imperial or [180, 0] metric;
        /// GetHeightFromDisplayComponents reverses it, 5 ft 11 in giving 1.803 m and 180 giving 1.8
        /// m.
        /// </summary>
        public static double[] GetHeightComponents(double meters)
        {
            if (CommonState.IsImperial)
            {
                var f = meters * 3.2808399;
                return new double[]{ Math.Floor(f), (f - Math.Floor(f)) * 12 };
            }

            return new double[] { meters * 100, 0 };
        }

        public static double GetHeightFromDisplayComponents(double v1, double v2)
        {
            if (CommonState.IsImperial)
            {
                return v1 * 0.3048 + v2 * 0.0254;
            }

            return v1 / 100.0;
        }

        /// <summary>
        /// One display step, an inch or a centimeter, expressed in meters.
        /// </summary>
        public static double GetHeightIncrementInMeters()
        {
            if (CommonState.IsImperial)
            {
                return 0.0254;
            }

            return 0.01;
        }

		/// <summary>
		/// 19.6133 divided by standard gravity gives 2.
		/// </summary>
		public static double ConvertToG(double force)
		{
			return force / GRAVITY;
		}

		/// <summary>
		/// Takes feet and returns feet for imperial or meters otherwise; 10 becomes 3.048 in
		/// metric.
		/// </summary>
		public static double ConvertFt(double value)
        {
            if (CommonState.IsImperial)
			{
                return value;
			}

            return value / 3.2808399;
        }

        /// <summary>
        /// Liters to US fluid ounces for imperial, so 1 becomes 33.81.
        /// </summary>
        public static double ConvertLiters(double value)
        {
			if (CommonState.IsImperial)
			{
                return value * 33.8140227;
			}

            return value;
        }

		/// <summary>
		/// Looks up the resort by id in the loaded snow reports; a null or empty report list or an
		/// unmatched id returns an empty string rather than null.
		/// </summary>
		public static string ConvertResortIdToName(int value)
		{
			if (CommonState.SnowReportViewModel.AllReports != null && CommonState.SnowReportViewModel.AllReports.Count > 0)
			{
				var report = CommonState.SnowReportViewModel.AllReports.FirstOrDefault(r => r.resortId == value);
                if (report != null)
                {
                    return report.resortName;
                }
                else
                {
                    return "";
                }
			}

			return "";
		}

        public static double ConvertInches(double value)
        {
            if (CommonState.IsImperial)
            {
                return value;
            }
            else
            {
                return value * 2.54;
            }
        }

        /// <summary>
        /// Meters to feet for imperial, the same factor as ConvertVertical.
        /// </summary>
        public static double ConvertMeters(double value)
        {
            if (CommonState.IsImperial)
            {
				return 3.2808399 * value;
            }

            return value;
        }

		public static double CalculateCadence(double wheelDiameterMm, double gearRatio, double speedMs)
		{
            // Wheel circumference times gear ratio, scaled from millimeters to kilometers, is the
            // distance per turn; speed in km/h divided by it gives turns per hour, then /60 per
            // minute. Example: 700 mm, ratio 2 and 10 m/s give 0.004398 km, 36 / 0.004398 = 8185
            // per hour, about 136 per minute.
            var d = gearRatio * wheelDiameterMm * Math.PI * 0.000001;
            // A zero or negative product, such as a zero ratio or diameter, returns 0 instead of
            // dividing by zero.
            if (d > 0)
            {                       
                return (speedMs * 3.6) / d / 60.0;
            }

            return 0; 

		}

		/// <summary> 
		/// CalculateDehydration 
		/// </summary> 
		/// <param name="activityTime">Activity time</param>
		/// <param name="weightKg">Weight in Kg</param> 
		/// <param name="intensityMET">Intensity MET value</param>
        /// <param name="includeDayDehydration">if set to <c>true</c> Include day dehydration.</param>
		/// <returns></returns>
        public static double CalculateDehydration(TimeSpan activityTime, double weightKg, double intensityMET, bool includeDayDehydration = false)
		{
            // Energy expenditure depends on an individual's basal metabolic rate, body composition, age, 
            // sex and other factors. 
                     
            double restingLossRatePerDay = (weightKg * 0.0287);// 1kg = 1litre

            // The hourly exercise loss scales with weight in three bands: MET below 2, from 2 to 6
            // inclusive, and above 6.
            var exerciseLossRatePerHour = 0.0;

            if (intensityMET < 2)
            {
                exerciseLossRatePerHour = weightKg * 0.0035;
            }
			else if (intensityMET > 6)
			{
				exerciseLossRatePerHour = weightKg * 0.0121;
			} else
			{
				exerciseLossRatePerHour = weightKg * 0.0079;                                
			}
            
            // When requested, the resting term is scaled by the fraction of the local day already
            // elapsed, e.g. 0.5 at noon.
            var proportionOfDayAwake = includeDayDehydration ? (DateTime.Now - DateTime.Now.Date).TotalHours / 24 : 0;

            // Example: 70 kg for 1.5 hours at MET 8 gives 1.5 × 0.847 = 1.27, plus 2.009 × 0.5 =
            // 1.00 at noon when the day term is included.
            var dehydrationMl = (activityTime.TotalHours * exerciseLossRatePerHour) + (restingLossRatePerDay * proportionOfDayAwake);  
			return dehydrationMl;
        }

		/// <summary>
		/// Returns time per mile or per kilometer for a distance in meters, so 5000 m in 25 minutes
		/// gives 5 min/km; zero distance or a non-positive duration returns zero.
		/// </summary>
		public static TimeSpan GetPaceConverted(double distance, TimeSpan duration)
		{
			if (distance != 0 && duration > TimeSpan.FromSeconds(0))
			{
				if (CommonState.IsImperial)
				{
					return TimeSpan.FromMinutes(duration.TotalMinutes / (distance * 0.00062137));
				}
				else
				{
					return TimeSpan.FromMinutes(duration.TotalMinutes / (distance * 0.001));
				}
			}
            
			return TimeSpan.FromSeconds(0);
		}

		/// <summary>
		/// Convert height a remove the decimal point if the value goes above 1000
		/// </summary>
		/// <returns>The vertical kilo format.</returns>
		/// <param name="value">Value.</param>
		public static string ConvertVerticalKiloFormat(double value)
		{
			// Meters are converted to feet for imperial before KiloFormat is applied.
			if (CommonState.IsImperial)
			{
				return (3.2808399 * value).KiloFormat();       
			}

			return value.KiloFormat();       
		}

        public static double ConvertVertical(double value)
        {
            if (CommonState.IsImperial)
            {
                return (3.2808399 * value);
            }

            return value;
        }

		/// <summary>
		/// Averages the points as 3D unit vectors and converts the mean back to latitude and
		/// longitude, which keeps points on both sides of the 180th meridian together: (0, 179) and
		/// (0, -179) give longitude 180, not 0. An empty sequence divides zero by zero and yields
		/// NaN coordinates, and the sequence is enumerated twice.
		/// </summary>
		public static Point GetBoundingCircleCenter(IEnumerable<TrackingLocation> points)  //NOTE: Assumes lat/long specified in degrees
		{
			double sumX = 0.0;
			double sumY = 0.0;
			double sumZ = 0.0;

			foreach (var tl in points)
			{

				var lat = tl.Latitude * Math.PI / 180; //convert lat/long to radians
				var lng = tl.Longitude * Math.PI / 180;

				sumX += Math.Cos(lat) * Math.Cos(lng);
				sumY += Math.Cos(lat) * Math.Sin(lng);
				sumZ += Math.Sin(lat);
			}

			var count = points.Count();
			var avgX = sumX / count;
			var avgY = sumY / count;
			var avgZ = sumZ / count;

			var centerLng = Math.Atan2(avgY, avgX);
			var hyp = Math.Sqrt(avgX * avgX + avgY * avgY);
			var centerLat = Math.Atan2(avgZ, hyp);


			return new Point(centerLat * 180 / Math.PI, centerLng * 180 / Math.PI); //convert radians to degrees
		}

		/// <summary>
		/// Bands are under 18.5, 18.5 to under 25, 25 to under 30, and 30 or more; NaN fails every
		/// comparison and falls through to Obese.
		/// </summary>
		public static WeightEnum BMIToEnum(double BMI)
		{
			// Get the BMI for this person.
			if (BMI < 18.5)
			{
				return WeightEnum.Underweight;
			}
			else if (BMI >= 18.5 && BMI < 25)
			{
				return WeightEnum.Normal;
			}
			else if (BMI >= 25 && BMI < 30)
			{
				return WeightEnum.Overweight;
			}
			else
			{
				return WeightEnum.Obese;
			}
		}

        public static string HeightToString(double height)
        {
            if (CommonState.IsImperial)
            {
                var f = height * 3.2808399;
                return string.Format("{0:F0}' {1:F0}\"", Math.Floor(f), (f - Math.Floor(f)) * 12);
            }
            else
            {
                return string.Format("{0:F0} cm", height * 100);
            }
        }


		/// <summary>
		/// With a 3960-mile earth radius, 69.1 miles is about one degree of latitude.
		/// </summary>
		public static double MilesToLatitudeDegrees(double miles) 
		{
			double earthRadius = 3960.0; // in miles 
			double radiansToLat = 180.0 / Math.PI;
			double degreesToLat = miles / earthRadius * radiansToLat;
			return degreesToLat;
		}

		public static double MilesToLongitudeDegrees(double miles, double atLatitude)
		{
			double earthRadius = 3960.0; // in miles 
			double radiansToLat = 180.0 / Math.PI;
			double degToRad = Math.PI / 180.0;
			// The parallel's radius shrinks with the cosine of latitude, so at 60° the same miles
			// span twice as many degrees, and near the poles the result grows without bound.
			var radiusAtLongitude = earthRadius * Math.Cos(atLatitude * degToRad);
			double degreesToLong = miles / radiusAtLongitude * radiansToLat;
			return degreesToLong;
		}

		public static double CalculateGStressPercent(double g, double dt)
		{
			double result = 0;

			// Inside 0 to 35 the divisor m falls as dt grows: dt 60 gives m = 7.082, so g 3.5
			// scores 49.4 percent, with results above 100 capped; zero, negative or 35-and-above
			// values score 100.
			if (g > 0 && g < 35.0)
			{
				var m = 7.082 * Math.Pow(dt / 60.0, -0.199);

				result = 100 * (g / m);

				if (result > 100)
				{
					result = 100;
				}
			}
			else
			{
				result = 100;
			}

			return result;
		}

	}
}
