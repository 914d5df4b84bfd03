/*
 * Counts events between ticks and logs one row per non-empty interval. Increment atomically adds
 * one to current. Tick atomically takes the accumulated count while resetting it to zero, then
 * writes the tick index, UTC time and count.
 */
using System.Threading;
using System;

namespace Lanlavel.Performance
{
    public class EventCounter : Counter
	{
        protected long tick;
        protected long current;
        protected CsvFile csv;
        
        public EventCounter(Type type, string name)
            : base(type, name)
        {
            csv = new CsvFile(string.Format(
                "{0}.{1}", type, name), new string[] { "Index", "Date",
          "Value"});
        }

		public void Increment()
        {
			Interlocked.Increment (ref current);
		}

		public override void Tick()
        {
            long x;
            do
            {
                x = current;
            } while (x != Interlocked.CompareExchange(ref current, 0, x));
            // Intervals with no events write nothing and do not advance the index.
            if (x == 0)
                return;

			csv.Write(new object[] {
				Interlocked.Increment (ref tick),
				DateTime.UtcNow,
				x,
			});
		}

		public static new Counter Create (Type type, string name)
		{
			return new EventCounter (type, name);
		}
		
		public static new EventCounter Get (Type type, string name)
		{
			return (EventCounter)Counter.Get (type, name, Create);
        }
    }
}
