/*
 * Converts times stored as seconds since a fixed reference instant into dates, and splits elapsed
 * time into day and night hours. Day runs from 8:00 up to 22:00 and night covers the rest. IsDay
 * classifies one instant, and the GetSecondsUntil helpers measure the distance to the next day or
 * night start. GetDayAndNightTimeDifference walks from a to b one day or night stretch at a time.
 */
using System;

namespace FlowerGarden
{
	public class DateUtils
	{
		const int dayFirst=8; // 8am
		const int nightFirst=22; // 10pm
				
		public DateUtils()
		{
		}
		
		public static DateTime GetDateFromSeconds(double t)
		{
			DateTime date = new System.DateTime(2001, 1, 1, 0, 0, 0);
			date = date.AddSeconds(t);

			return date;
		}
		
		static double GetSecondsFromDate(DateTime date)
		{
			DateTime zeroDate = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
			
			return (date-zeroDate).TotalSeconds;			
		}
		
		static float GetSecondsUntilHour(double t, float hour)
		{
			DateTime date = GetDateFromSeconds (t);
			
			DateTime dateHour = new System.DateTime(date.Year, date.Month, date.Day, (int)hour, 0, 0, 0);
			// If the target hour has already passed today, the next occurrence is tomorrow.
			// Example: at 23:00, hour 8 lies behind, so the target becomes 8:00 the next day, 9
			// hours ahead.
			if (hour < date.Hour) {
				// Need to advance one day since starting hour will be tomorrow
				dateHour = dateHour.AddDays(1.0);	
			}
			
			double hourSeconds = GetSecondsFromDate(dateHour);
			float diffSeconds = (float)(hourSeconds-t);
			return diffSeconds;
		}
		
		public static bool IsDay(double t)
		{
			DateTime date = GetDateFromSeconds(t);
			
			return (date.Hour >= dayFirst) && (date.Hour < nightFirst);
		}
		
		public static float GetSecondsUntilDayStart(double t)
		{
			return GetSecondsUntilHour(t, dayFirst);			
		}
		
		public static float GetSecondsUntilNightStart(double t)
		{
			return GetSecondsUntilHour(t, nightFirst);			
		}
		
		
		public static void GetDayAndNightTimeDifference(out float dayHours, out float nightHours, double a, double b)
		{
			// This version takes into account when the clock switches from day to night and 
			// returns the actual amount of day and night time the garden would have experienced
			float dayHoursDelta = 0;
			float nightHoursDelta = 0;
			
			// Each pass consumes time up to the next boundary and stops when b lies before it.
			// From day time the boundary is 22:00 today; from night it is 8:00, or tomorrow's 8:00
			// if already past 22:00. Example: a at 20:00 and b at 10:00 next day give 2 day, 10
			// night and 2 day hours, so dayHours 4 and nightHours 10.
			while (true) {
				DateTime aDate = GetDateFromSeconds(a);
				bool aIsDay = IsDay (a);
				
				if (aIsDay) {
					DateTime nightStart = new System.DateTime(aDate.Year, aDate.Month, aDate.Day, nightFirst, 0, 0, 0);
					double nightStartSeconds = GetSecondsFromDate(nightStart);
					if (b < nightStartSeconds) {
						dayHoursDelta += (float)(b - a);
						break;
					} else {
						dayHoursDelta += (float)(nightStartSeconds - a);
						a = nightStartSeconds;
					}
				} else {
					DateTime dayStart = new System.DateTime(aDate.Year, aDate.Month, aDate.Day, dayFirst, 0, 0, 0);
					double dayStartSeconds = GetSecondsFromDate(dayStart);
					if (aDate.Hour >= nightFirst) {
						dayStartSeconds += (60*60*24);
					}
					if (b < dayStartSeconds) {
						nightHoursDelta += (float)(b - a);
						break;
					} else {
						nightHoursDelta += (float)(dayStartSeconds - a);
						a = dayStartSeconds;
					}
				}
			}
			
			dayHours = dayHoursDelta/(60.0f*60.0f);
			nightHours = nightHoursDelta/(60.0f*60.0f);
		}
		
		
	}
}
