/*
 * An abstract timestamped sample whose subclasses describe themselves relative to an earlier
 * sample through Information.
 */
using System;
using Lanlavel.Base;

namespace Lanlavel.Performance
{
	[Immutable]
	public abstract class Historic
	{
		protected DateTime time;

		public DateTime Time {
			get {
				return time;
			}
		}

		protected Historic (DateTime time)
		{
			this.time = time;
		}

		public abstract string Information (Historic previous);
	}
}
