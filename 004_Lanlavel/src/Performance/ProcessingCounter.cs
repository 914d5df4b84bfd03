/*
 * Collects timing samples from many threads and reduces them to statistics on each Tick. Push adds
 * a sample to a lock-free linked stack with a compare-and-swap loop. Tick detaches the whole stack
 * at once by swapping head to null, then converts each sample through Convert. It writes the
 * count, the values Stddev reports and the sum.
 */
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Lanlavel.Performance
{

	public class ProcessingCounter : Counter
    {
		#region Structs

		public class Node
		{
			public Node Next;
			public long Data;
		}

        #endregion

        protected Node head;
        protected CsvFile csv;
		protected long tick;

		public void Push (long data)
		{
			// Samples are dropped while the counter is not Enabled.
			if (!Enabled)
				return;

			Node node = new Node();
			node.Data = data;

			Node old;
			do {
				old = head;
				node.Next = old;
			} while (old != Interlocked.CompareExchange (ref head, node, old));
        }

        public ProcessingCounter(Type type, string name)
            : base(type, name)
        {
            csv = new CsvFile(string.Format(
                "{0}.{1}", type, name), new string[] { "Index", "Date",
          "Samples", "Average", "Deviation", "Minimum", "Maximum", "Total" });
        }

        public override void Tick ()
		{
			Node node;
			do {
				node = head;
			} while (node != Interlocked.CompareExchange (ref head, null, node));
            if (node == null)
                return;

			// Samples come out newest first, which does not affect the statistics.
			List<double> list = new List<double> ();
            while (node != null) {
				list.Add (Convert(node.Data));
                node = node.Next;
            }

			double mean, min, max;
			int count = list.Count;
			double dev = Stddev (list, out mean, out min, out max);
			double total = list.Sum ();

			csv.Write(new object[] {
				Interlocked.Increment (ref tick),
				DateTime.UtcNow,
				count,
				mean,
				dev,
				min,
				max,
				total,
			});
        }
		
		/// <summary>
		/// Turns Stopwatch ticks into seconds: with Frequency 10,000,000, a value of 2,500,000
		/// gives 0.25. Without a high-resolution timer, ticks are taken as 100-nanosecond units.
		/// </summary>
		public virtual double Convert(long tick)
        {
			if (Stopwatch.IsHighResolution)
				return (double)tick / Stopwatch.Frequency;
			else
				return tick * 0.0000001;
        }

		public static new Counter Create (Type type, string name)
		{
			return new ProcessingCounter (type, name);
		}

		public static new ProcessingCounter Get (Type type, string name)
		{
			return (ProcessingCounter)Counter.Get (type, name, Create);
		}
    }
}
