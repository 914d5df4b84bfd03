/*
 * An immutable sample pairing a time with two numbers, counter and count.
 */
using System;
using Lanlavel.Base;
using System.Globalization;

namespace Lanlavel.Performance
{
	[Immutable]
	public class LoadHistoric : Historic
	{
		protected long counter;
		protected long count;
		
		public long Counter {
			get {
				return counter;
			}
		}

		public LoadHistoric (DateTime time, long counter, long count) :
			base (time)
		{
			this.counter = counter;
			this.count = count;
		}

		public override string Information (Historic previous)
		{
			// Prints the time in round-trip "o" format with counter and count, then the same three
			// for previous, or <null> placeholders when there is none. previous must be a
			// LoadHistoric or the cast throws.
			if (previous == null) {
				return string.Format (CultureInfo.InvariantCulture, "{0} {1} {2} <null> <null> <null>", Time.ToString("o"), counter, count);
			} else {
				LoadHistoric prev = (LoadHistoric)previous;
				return string.Format (CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Time.ToString("o"), counter, count, prev.Time.ToString("o"), prev.counter, prev.count);

			}
		}
		public override string ToString ()
		{
            return string.Format ("{0}", counter);
		}
	}
}
