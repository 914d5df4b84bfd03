/*
 * Tracks a running level along with how many increments and decrements occurred since the last
 * Tick. current rises and falls and is never reset. Each Tick atomically takes countInc and
 * countDec and zeroes them, then logs the level and both counts.
 */
using System.Threading;
using System;

namespace Lanlavel.Performance
{
	public class LoadCounter : Counter
	{
        protected long tick;

        protected long countInc;
		protected long countDec;
        protected long current;

        protected CsvFile csv;

        public LoadCounter(Type type, string name)
            : base(type, name)
        {
            csv = new CsvFile(string.Format(
                "{0}.{1}", type, name), new string[] { "Index", "Date",
          "Value", "Increment", "Decrement"});
        }

        public void Increment()
        {
			Interlocked.Increment (ref countInc);
            Interlocked.Increment(ref current);
        }

        public void Decrement()
        {
			Interlocked.Increment (ref countDec);
            Interlocked.Decrement(ref current);
        }

		public override void Tick()
        {
            // The level is read before the interval counts are swapped out, so a change racing
            // with Tick may show in the counts but not yet in the level.
            long x = current;

			long yi;
			do {
				yi = countInc;
			} while (yi != Interlocked.CompareExchange (ref countInc, 0, yi));
				
			long yd;
			do {
				yd = countDec;
			} while (yd != Interlocked.CompareExchange (ref countDec, 0, yd));
			
			// An interval with no changes writes no row, even when the level is non-zero.
			if (yi==0 && yd==0)
                return;

			csv.Write(new object[] {
				Interlocked.Increment (ref tick),
				DateTime.UtcNow,
				x,
				yi,
				yd,
			});
		}

		public static new Counter Create (Type type, string name)
		{
			return new LoadCounter (type, name);
		}
		
		public static new LoadCounter Get (Type type, string name)
		{
			return (LoadCounter)Counter.Get (type, name, Create);
		}
	}
}
