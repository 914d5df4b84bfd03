/*
 * Keeps one shared registry of counters keyed by type and name, each created on first request
 * through a supplied factory and guarded by a reader-writer lock. Init creates the output folder,
 * starts a periodic timer and registers the GC counter. On each tick, Tick runs on a cached
 * snapshot of all counters, and the output then moves to a new dated subfolder once a day has
 * passed. Static helpers compute averages, consecutive differences and spread.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using Lanlavel.Base.Interfaces;

namespace Lanlavel.Performance
{
	public abstract class Counter
	{
		/// <summary>
		/// This is the folder where statistics are output
		/// </summary>
		public static string PerformanceFolder = "/SYNETOR/Performance";

		public abstract void Tick();

		public Type Type { get; private set; }
		public string Name { get; private set; }

		protected Counter(Type type, string name)
		{
			Type = type;
			Name = name;
		}

		public override string ToString()
		{
			return Type + "." + Name;
		}

		/// <summary>
		/// An empty sequence gives NaN, because zero is divided by a zero count.
		/// </summary>
		public static double Average(IEnumerable<double> list)
		{
			var sum = 0.0;
			var count = 0;

			foreach (var d in list)
			{
				sum += d;
				count++;
			}

			return sum / count;
		}
		/// <summary>
		/// Sums in a long, then divides as doubles; an empty sequence gives NaN as well.
		/// </summary>
		public static double Average(IEnumerable<long> list)
		{
			long sum = 0;
			var count = 0;

			foreach (var l in list)
			{
				sum += l;
				count++;
			}

			return (double)sum / count;
		}
		/// <summary>
		/// Holds the differences between neighbours, e.g. 3, 5, 9 gives 2, 4; fewer than two items
		/// give an empty list.
		/// </summary>
		public static List<long> Deltas(IEnumerable<long> list)
		{
			var l = new List<long>();
			var e = list.GetEnumerator();

			if (!e.MoveNext())
			{
				return l;
			}

			var old = e.Current;

			while (e.MoveNext())
			{
				var cur = e.Current;

				l.Add(cur - old);

				old = cur;
			}

			return l;
		}

		/// <summary>
		/// Enumerates the sequence twice, once inside Average and once here, so it must yield the
		/// same values both times. The result is the square root of the summed squared deviations,
		/// with no division by count: for 1, 3 the average is 2, the sum is 2 and the result is
		/// about 1.414.
		/// </summary>
		public static double Stddev(IEnumerable<long> list, out double average, out long min, out long max)
		{
			double dev = 0;
			var avg = Average(list);

			min = long.MaxValue;
			max = long.MinValue;
			double tmp;
			foreach (long cur in list)
			{
				if (min > cur)
				{
					min = cur;
				}
				if (max < cur)
				{
					max = cur;
				}
				tmp = cur - avg;
				dev += tmp * tmp;
			}
			average = avg;
			return Math.Sqrt(dev);
		}
		public static double Stddev(IEnumerable<double> list, out double average, out double min, out double max)
		{
			double dev = 0;
			var avg = Average(list);

			min = double.MaxValue;
			max = double.MinValue;
			double tmp;
			foreach (var cur in list)
			{
				if (min > cur)
				{
					min = cur;
				}
				if (max < cur)
				{
					max = cur;
				}
				tmp = cur - avg;
				dev += tmp * tmp;
			}
			average = avg;
			return Math.Sqrt(dev);
		}

		public static Counter Get(Type type, string name, CreateDelegate creator)
		{
			var key = new Key(type, name);

			// Lookups of counters that already exist only need the shared lock, so they can run
			// concurrently.
			rwlock.AcquireReaderLock(int.MaxValue);
			try
			{
				Counter counter;
				if (counters.TryGetValue(key, out counter))
				{
					return counter;
				}

				var l = rwlock.UpgradeToWriterLock(int.MaxValue);
				try
				{
					// Checked again because another thread may have added the key while this one
					// waited for the upgrade.
					if (counters.TryGetValue(key, out counter))
					{
						return counter;
					}

					counter = creator(type, name);
					counters.Add(key, counter);
					// Dropping the cached snapshot makes the next GetCounters rebuild it with the
					// new counter included.
					counterSnapshot = null;
					return counter;
				}
				finally
				{
					rwlock.DowngradeFromWriterLock(ref l);
				}
			}
			finally
			{
				rwlock.ReleaseReaderLock();
			}
		}

		public static IEnumerable<Counter> GetCounters()
		{
			rwlock.AcquireReaderLock(int.MaxValue);
			try
			{
				if (counterSnapshot != null)
				{
					return counterSnapshot;
				}

				// The copy gives the timer a list that later registrations do not alter.
				var list = new List<Counter>();
				foreach (var counter in counters.Values)
				{
					list.Add(counter);
				}

				counterSnapshot = list;
				return list;
			}
			finally
			{
				rwlock.ReleaseReaderLock();
			}
		}

		public struct Key : IEquatable<Key>
		{
			public Type Type;
			public string Name;

			public Key(Type type, string name)
			{
				Type = type;
				Name = name;
			}

			public override int GetHashCode()
			{
				return Type.GetHashCode() ^ Name.GetHashCode();
			}
			public override bool Equals(object obj)
			{
				if (obj is Key)
				{
					return Equals((Key)obj);
				}
				return false;
			}
			public bool Equals(Key key)
			{
				return Type.Equals(key.Type) && Name.Equals(key.Name);
			}

			public override string ToString()
			{
				return Type + "." + Name;
			}
		}

		public static void Init(string folder, double delay, ILogger logger)
		{
			baseFolder = folder;
			Directory.CreateDirectory(baseFolder);

			CreateNewFolder();

			// Delay is in seconds and becomes milliseconds for both the due time and the period,
			// e.g. 2.5 gives 2500.
			timer = new Timer(ComputeStats, null
				, (int)(delay * 1000)
				, (int)(delay * 1000));

			rwlock.AcquireWriterLock(int.MaxValue);
			try
			{
				counters.Add(new Key(typeof(GC), "Info"), new GcCounter());
				counterSnapshot = null;
			}
			finally
			{
				rwlock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Every 24 hours, we want to create a new folder (e.g. to relate to a new log file)
		/// </summary>
		public static void CheckForNewFolder()
		{
			// Measured from when the current folder was made, so a new folder appears on the first
			// check after a full day.
			if (DateTime.UtcNow - start > TimeSpan.FromDays(1))
			{
				CreateNewFolder();
			}
		}
		private static void CreateNewFolder()
		{
			start = DateTime.UtcNow;

			// The folder name is the UTC start formatted as year-month-day hour.minute plus the
			// zone designator, which is Z for UTC.
			PerformanceFolder = Path.Combine(baseFolder, start.ToString("yyyy'-'MM'-'dd HH'.'mm K"));

			Directory.CreateDirectory(PerformanceFolder);

			Enabled = true;
		}

		public delegate Counter CreateDelegate(Type type, string name);

		public static bool Enabled
		{
			get;
			private set;
		}

		private static void ComputeStats(object arg)
		{
			// Lets' compute all the stats here
			foreach (var counter in GetCounters())
			{
				counter.Tick();
			}

			// Also do the re-folderation if need be
			CheckForNewFolder();
		}

		private static ReaderWriterLock rwlock = new ReaderWriterLock();
		private static IDictionary<Key, Counter> counters = new Dictionary<Key, Counter>();

		private static string baseFolder = null;
		private static DateTime start;

		private static IEnumerable<Counter> counterSnapshot;
		private static Timer timer;
	}
}
