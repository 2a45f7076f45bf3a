/*
 * Measures wall-clock time from construction and reports when a timeout in seconds has been
 * exceeded.
 */
using System;

namespace Zaltenor.SmartFormats.Mergers
{
	class HangGuardTime
	{
		float timeout;
		DateTime dt;

		public HangGuardTime(float seconds)
		{
			this.timeout = seconds;
			this.dt = DateTime.Now;
		}

		public bool HangCheck()
		{
			TimeSpan timeSpan;
			DateTime dateTime;

			dateTime = DateTime.Now;

			timeSpan = dateTime - dt;

			// Elapsed milliseconds are turned into seconds. With a timeout of 4, 4500 ms gives 4.5
			// and reports a hang.
			if (timeout < timeSpan.TotalMilliseconds / 1000f)
				return true;
				
			return false;
		}

		public void HangAssert()
		{
			if (HangCheck())
				throw new HangGuardException();
		}
	}
}
