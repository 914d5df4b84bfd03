/*
 * On each Tick, logs total managed memory, the process working set and the collection count of
 * every garbage collector generation.
 */
using System.Collections.Generic;
using System.Threading;
using System;
using System.Diagnostics;

namespace Lanlavel.Performance
{
	public class GcCounter : Counter
	{
		CsvFile csv;

		long tick;
		Process proc = Process.GetCurrentProcess();

		public GcCounter () : 
			base (typeof(System.GC), "Info")
		{
			List<string> signature = new List<string>();
			signature.Add ("Index");
			signature.Add ("Date");
			signature.Add ("Total Memory");
			signature.Add ("Working Set");
			for (int i = 0; i <= GC.MaxGeneration; i++)
				signature.Add (string.Format ("Generation {0}", i));
			
			csv = new CsvFile ("System.GC", signature.ToArray ());
		}

		public override void Tick()
		{
			// Two leading columns, two memory columns and MaxGeneration+1 generation columns: with
			// MaxGeneration 2 that makes 7 values, matching the header.
			object[] data = new object[5+GC.MaxGeneration];
			data [0] = Interlocked.Increment (ref tick);
			data [1] = DateTime.UtcNow;
			data [2] = GC.GetTotalMemory (false);
			// Process caches its figures, so Refresh is needed to read a current working set.
			proc.Refresh ();
			data [3] = proc.WorkingSet64;
			for (int i = 0; i <= GC.MaxGeneration; i++)
				data[4+i] = GC.CollectionCount (i);
			csv.Write (data);
		}
	}
}
