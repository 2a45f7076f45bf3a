/*
 * Signals that a HangGuardTime timeout has passed; it carries no data.
 */
using System;

namespace Zaltenor.SmartFormats.Mergers
{
	class HangGuardException : Exception
	{
		public HangGuardException()
		{
		}
	}
}
