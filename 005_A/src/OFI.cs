/*
 * Shifts a time into a named time zone by adding that zone's GMT offset, and reports success as a
 * bool instead of throwing.
 */
using System;

using MonoMac.Foundation;

namespace A {
	public class OFI : MJI {
		public OFI () : base () {		
		}

		public bool I (DateTime time, string timeZoneName, out DateTime converted) {
			bool success = false;
			// This is set before the try, so converted holds the current UTC time whenever the
			// lookup throws and false is returned.
			converted = DateTime.UtcNow;

			try {				
				NSTimeZone timeZone = NSTimeZone.FromName (timeZoneName);
				// The offset is read from the zone as it stands now, not at the given time. For
				// example, a zone 3600 seconds ahead turns 10:00 into 11:00 for any date.
				converted = time.AddSeconds ((double)timeZone.GetSecondsFromGMT);
				success = true;
			}
			catch {
				success = false;
			}
			
			return success;
		}
	} 
}
