/*
 * Supplies clock helpers: an absolute time in seconds that a global hour offset can shift, the
 * current local hour, a day/night test and a localized "how long ago" phrase.
 */
using System;

namespace FlowerGarden
{
	public class TimeUtils
	{
        /// <summary>
        /// Added to GetAbsoluteTime as hours × 3600 seconds; for example, 1.5 adds 5400.
        /// </summary>
        public static float s_timeOffsetInHours = 0;

		// -------------------------------------------------------------------
		public static double GetAbsoluteTime()
		{
			// Seconds elapsed since 1 Jan 2001 in local time, shifted by s_timeOffsetInHours.
			DateTime t = new DateTime( 2001, 1, 1, 0, 0, 0, 0 );
			return ( DateTime.Now - t ).TotalSeconds + s_timeOffsetInHours * 3600.0;
		}

        // -------------------------------------------------------------------
        public static float GetCurrentHour()
        {
            // Whole local hour from 0 to 23 with the minutes dropped, so 18:59 gives 18.
            return DateTime.Now.Hour;
        }

		// -------------------------------------------------------------------
		public static bool IsDay( float hour )
		{
			// Day runs from 6 inclusive to 19 exclusive, so 18.99 is day and 19.0 is night.
			return ( hour >= 6.0f && hour < 19.0f );
		}

		// -------------------------------------------------------------------
		public static void GetRelativeTimeString( ref string txt, double secondsAgo )
		{
			// Negative input also lands here.
			if ( secondsAgo < 2.0 )
			{
				txt = Loc.NSLocalizedString( "Just now", null );
			}
			else if ( secondsAgo < 60.0 )
			{
				txt = Loc.NSLocalizedString( "Seconds ago", null );
			}
			else if ( secondsAgo < 3600.0 )
			{
				// Math.Round rounds halves to even. So 150 s (2.5 minutes) gives "2 minutes ago",
				// and 3570 s gives "60 minutes ago" because it is still under 3600.
				int minutes = ( int ) Math.Round( secondsAgo / 60.0 );
				if ( minutes == 1 )
				{
					txt = Loc.NSLocalizedString( "1 minute ago", null );
				}
				else
				{
					txt = string.Format( Loc.NSLocalizedString( "{0} minutes ago", null ), minutes );
				}
			}
			else if ( secondsAgo < 24.0 * 3600.0 )
			{
				int hours = ( int ) Math.Round( secondsAgo / 3600.0 );
				if ( hours == 1 )
				{
					txt = Loc.NSLocalizedString( "1 hour ago", null );
				}
				else
				{
					txt = string.Format( Loc.NSLocalizedString( "{0} hours ago", null ), hours );
				}
			}
			else if ( secondsAgo < 14.0 * 24.0 * 3600.0 )
			{
				int days = ( int ) Math.Round( secondsAgo / ( 24.0 * 3600.0 ) );
				if ( days == 1 )
				{
					txt = Loc.NSLocalizedString( "1 day ago", null );
				}
				else
				{
					txt = string.Format( Loc.NSLocalizedString( "{0} days ago", null ), days );
				}
			}
			else if ( secondsAgo < 10.0 * 7.0 * 24.0 * 3600.0 )
			{
				// Covers 14 to under 70 days, so this shows 2 to 10 weeks.
				int weeks = ( int ) Math.Round( secondsAgo / ( 7.0 * 24.0 * 3600.0 ) );
				txt = string.Format( Loc.NSLocalizedString( "{0} weeks ago", null ), weeks );
			}
			else
			{
				txt = Loc.NSLocalizedString( "Long time ago", null );
			}
		}
	} // end class TimeUtils
} // end namespace FlowerGarden
