/*
 * Times a using block: construction records a Stopwatch timestamp, and Dispose pushes the elapsed
 * ticks to the counter.
 */
using System.Diagnostics;

namespace Lanlavel.Performance
{
	public struct ProcessingScope : System.IDisposable
	{
		ProcessingCounter counter;
		long start;

		public ProcessingScope (ProcessingCounter counter)
		{
			this.counter = counter;
			start = Stopwatch.GetTimestamp ();
		}

		public void Dispose ()
		{
			long end = Stopwatch.GetTimestamp ();
			counter.Push (end - start);
		}
	}
}
