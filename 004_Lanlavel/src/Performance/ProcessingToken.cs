/*
 * Measures the Stopwatch ticks between construction and disposal and pushes the difference to a
 * ProcessingCounter once. The finalizer pushes it if Dispose was never called.
 */
using System.Diagnostics;

namespace Lanlavel.Performance
{
	public class ProcessingToken : System.IDisposable
	{
		private ProcessingCounter counter;

		/// <summary>
		/// Used to get the locally computed delta for this token
		/// </summary>
		private long start;

		public ProcessingToken(ProcessingCounter counter)
		{
			this.counter = counter;
			start = System.Diagnostics.Stopwatch.GetTimestamp();
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (counter == null)
			{
				return;
			}
			var end = System.Diagnostics.Stopwatch.GetTimestamp();
			counter.Push(end - start);
			// Clearing the counter turns later Dispose calls and the finalizer into no-ops.
			counter = null;
		}

		~ProcessingToken()
		{
			if (counter != null)
			{
				Dispose(false);
			}
		}
	}
}
