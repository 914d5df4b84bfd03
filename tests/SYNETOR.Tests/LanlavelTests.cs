/*
 * Exercises the Lanlavel base library on its own: object IDs, byte buffers, little-endian byte
 * helpers, error wrapping, the associative container, loggers, the monitor lock, the cryptographic
 * random source and performance counters. RecordingLogger is a sink that keeps every line it
 * receives, so a test can poll for text that arrives from another thread. Several tests change
 * process-wide state, such as Logger.Instances, Log.Logger and Counter.Init. Where a test adds a
 * logger or listener, it removes or closes it again so that later tests start from the same setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Lanlavel.Base;
using Lanlavel.Base.Collections;
using Lanlavel.Base.Errors;
using Lanlavel.Base.Interfaces;
using Lanlavel.Performance;
using Xunit;

namespace SYNETOR.Tests
{
    /// <summary>
    /// Logger sink that stores each line as "&lt;entry type&gt; &lt;formatted message&gt;", so one
    /// string match checks both the level and the text.
    /// </summary>
    public class RecordingLogger : StandardLogger
    {
        public readonly List<string> Lines = new List<string>();

        public override void Log(LoggerEntryType entryType, ObjectID objectID, string format, params object[] args)
        {
            // Log can run on another thread while WaitFor reads, so both sides lock the list.
            lock (Lines)
                Lines.Add(entryType + " " + string.Format(format, args));
        }

        /// <summary>
        /// Polls every 20 ms until some line contains the text. The counter adds the sleep length
        /// rather than measuring time, so the default 5000 allows 250 checks. On timeout it returns
        /// false instead of throwing, and the caller's Assert.True reports the failure.
        /// </summary>
        public bool WaitFor(string text, int milliseconds = 5000)
        {
            for (var waited = 0; waited < milliseconds; waited += 20)
            {
                lock (Lines)
                    if (Lines.Any(l => l.Contains(text)))
                        return true;
                Thread.Sleep(20);
            }
            return false;
        }
    }

    public class LanlavelTests
    {
        [Fact]
        public void ObjectIDRoundTripsThroughHexBytesAndStreams()
        {
            // The argument 7 is the type ID, and it must come back out of the ID unchanged.
            var id = ObjectID.CreateNew(7);
            Assert.Equal(7, id.TypeID);
            // The string form is hex: parsing it gives an equal ID with the same hash, and text
            // that is not hex throws ArgumentException.
            Assert.Equal(id, new ObjectID(id.ToString()));
            Assert.Equal(id.GetHashCode(), new ObjectID(id.ToString()).GetHashCode());
            Assert.Equal(id, new ObjectID(id.ToByteArray()));
            Assert.Equal(ObjectID.Hash("player", 3), ObjectID.Hash("player", 3));
            Assert.NotEqual(ObjectID.Hash("player", 3), ObjectID.Hash("other", 3));
            Assert.Throws<ArgumentException>(() => new ObjectID("not hex"));

            // The ID is written twice into one stream, once directly and once through a
            // BinaryWriter, then read back in the same order with the matching reader for each.
            var stream = new MemoryStream();
            id.Write(stream);
            var writer = new BinaryWriter(stream);
            id.Write(writer);
            stream.Position = 0;
            Assert.Equal(id, ObjectID.Read(stream));
            Assert.Equal(id, ObjectID.Read(new BinaryReader(stream)));

            // A pipe hands over the bytes as they come.
            using (var output = new System.IO.Pipes.AnonymousPipeServerStream(System.IO.Pipes.PipeDirection.Out))
            using (var input = new System.IO.Pipes.AnonymousPipeClientStream(System.IO.Pipes.PipeDirection.In, output.ClientSafePipeHandle))
            {
                // Only the first 10 bytes go in at once, and the rest follow 200 ms later from
                // another thread. Read must keep reading across short reads until the whole ID has
                // arrived.
                var bytes = id.ToByteArray();
                output.Write(bytes, 0, 10);
                var rest = new Thread(() => { Thread.Sleep(200); output.Write(bytes, 10, bytes.Length - 10); });
                rest.Start();
                Assert.Equal(id, ObjectID.Read(input));
                rest.Join();
            }
        }

        [Fact]
        public void ByteBufferSlicesCompareAndHashByContent()
        {
            var buffer = new ByteBuffer(new byte[] { 9, 1, 2, 3 });
            // SubBuffer(1) over {9,1,2,3} is a view of {1,2,3}: its length is 3 and index 0 holds
            // 1.
            var sub = buffer.SubBuffer(1);
            Assert.Equal(3, sub.Length);
            Assert.Equal(1, sub[0]);
            // Index 3 is one past the end of the 3-byte view. Offset 5 lies past the 4-byte buffer
            // and fails with InvalidOperationException instead.
            Assert.Throws<IndexOutOfRangeException>(() => sub[3]);
            Assert.Throws<InvalidOperationException>(() => buffer.SubBuffer(5));

            // Slice replaces the variable through ref with the view from offset 2, leaving {2,3}.
            ByteBuffer.Slice(ref buffer, 2);
            Assert.Equal(new byte[] { 2, 3 }, buffer.ToStream().ToArray());

            var copy = new ByteBuffer(new byte[] { 1, 2, 3 });
            // Equality and hash go by content, so a fresh {1,2,3} equals the view over the larger
            // array, while {2,3} does not.
            Assert.Equal(copy, sub);
            Assert.Equal(copy.GetHashCode(), sub.GetHashCode());
            Assert.NotEqual(copy, buffer);
        }

        [Fact]
        public void BinaryUtilsIsLittleEndianAndDumpsTheAskedRange()
        {
            var b = new byte[8];
            // Little-endian: 0x01020304 lands as 4,3,2,1 in the first four bytes and reads back
            // unchanged.
            BinaryUtils.ToBytes(0x01020304, b);
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, b.Take(4).ToArray());
            Assert.Equal(0x01020304, BinaryUtils.Int32FromBytes(b, 0));
            // In two's complement, -2 is all ones except the lowest bit, so the same eight bytes
            // read as unsigned give ulong.MaxValue - 1.
            BinaryUtils.ToBytes(-2L, b);
            Assert.Equal(-2L, BinaryUtils.Int64FromBytes(b, 0));
            Assert.Equal(ulong.MaxValue - 1, BinaryUtils.UInt64FromBytes(b, 0));
            Assert.True(BinaryUtils.Equals(new byte[] { 1, 2 }, new byte[] { 1, 2 }));
            Assert.False(BinaryUtils.Equals(new byte[] { 1, 2 }, new byte[] { 1, 3 }));

            var stream = new MemoryStream();
            BinaryUtils.ToStream(77, stream);
            stream.Position = 0;
            Assert.Equal(77, BinaryUtils.Int32FromStream(stream));
            // The stream held only the four bytes of 77, so a second read finds no data.
            Assert.Throws<EndOfStreamException>(() => BinaryUtils.Int32FromStream(stream));

            // Offset 2 with length 3 picks 0x43, 0x44 and 0x45. The dump shows them as hex 434445
            // and as the characters CDE, and nothing of 0x46 at index 5 appears.
            var dump = BinaryUtils.ToString(new byte[] { 0x41, 0x42, 0x43, 0x44, 0x45, 0x46 }, 2, 3);
            Assert.Contains("434445", dump);
            Assert.Contains("CDE", dump);
            Assert.DoesNotContain("F", dump);
        }

        [Fact]
        public void ErrorsWrapAndThrowAsIError()
        {
            // ToError keeps the exception message as Message and puts the exception's type name
            // into Details.
            var error = new InvalidOperationException("broken").ToError(ErrorType.InvalidAction);
            Assert.Equal("broken", error.Message);
            Assert.Contains("InvalidOperationException", error.Details);
            // Throw raises an ErrorWrapperException that carries the same error instance, the same
            // one Wrap returns without throwing.
            var thrown = Assert.Throws<ErrorWrapperException>(() => error.Throw());
            Assert.Same(error, thrown.Error);
            Assert.Same(error, error.Wrap().Error);
            // With no details given, the text ends with "Details: " followed by nothing.
            Assert.Equal("Error! Type: IllegalAccess, Message: no\nDetails: ", new BaseError("no", ErrorType.IllegalAccess).ToString());
        }

        /// <summary>
        /// Records whether Dispose ran, so the test can see the container dispose what it holds.
        /// </summary>
        sealed class Disposable : IDisposable
        {
            public bool Disposed;
            public void Dispose() { Disposed = true; }
        }

        [Fact]
        public void AssociativeContainerStoresRemovesAndDisposes()
        {
            IAssociativeContainer container = new AssociativeContainer();
            var value = new Disposable();
            container["a"] = value;
            container["b"] = 2;
            Assert.True(container.Contains("a"));
            // A missing key reads as null rather than throwing.
            Assert.Null(container["missing"]);
            Assert.True(container.Remove("b"));
            Assert.False(container.Contains("b"));
            // Disposing the container disposes its IDisposable values and empties it.
            container.Dispose();
            Assert.True(value.Disposed);
            Assert.False(container.Contains("a"));
        }

        /// <summary>
        /// Throws on every line. Calls counts only lines that mention "broken sink", using
        /// Interlocked in case Log runs on another thread.
        /// </summary>
        sealed class BrokenLogger : StandardLogger
        {
            public int Calls;

            public override void Log(LoggerEntryType entryType, ObjectID objectID, string format, params object[] args)
            {
                var line = string.Format(format, args);
                if (line.Contains("broken sink"))
                    Interlocked.Increment(ref Calls);
                throw new IOException("cannot write " + line);
            }
        }

        [Fact]
        public void LoggerHandsFormattedLinesToItsLoggersAndFileLoggerWrites()
        {
            var mine = new RecordingLogger();
            // Logger.Instances is shared by the whole process, so the sink is removed in finally
            // even when an assertion fails.
            Logger.Instances.Add(mine);
            try
            {
                Logger.Info("hello {0}", 42);
                Logger.Instance.Log(LoggerEntryType.TraceEvent, ObjectID.Null, "trace {0} {1}", "a", "b");
                Assert.True(mine.WaitFor("Info hello 42"));
                Assert.True(mine.WaitFor("TraceEvent trace a b"));
            }
            finally
            {
                Logger.Instances.Remove(mine);
            }

            // A sink that fails reports it once, as an error, and that failure is not reported again.
            var broken = new BrokenLogger();
            Logger.Instances.Add(broken);
            Logger.Info("broken sink");
            // This sink cannot be polled, so a fixed 500 ms sleep gives the logger time to call it
            // before it is removed and counted.
            Thread.Sleep(500);
            Logger.Instances.Remove(broken);
            Assert.Equal(2, broken.Calls);

            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // The level is a threshold: the Warning line is written and the Info line is dropped.
            var fileLogger = new FileLogger(file, LoggerEntryType.Warning);
            fileLogger.Warning(ObjectID.Null, "disk {0}", "low");
            fileLogger.Info(ObjectID.Null, "filtered out");
            // PipeLogger passes its line on to the file logger, so it lands in the same file.
            new PipeLogger(fileLogger).Warning(ObjectID.Null, "through the pipe");
            string text;
            // FileShare.ReadWrite lets the test open the file while the logger may still hold it
            // for writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                text = reader.ReadToEnd();
            Assert.Contains("Warning: null disk low", text);
            Assert.Contains("through the pipe", text);
            Assert.DoesNotContain("filtered out", text);

            var crashes = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // Log.Logger is static, so the finally closes this listener and sets it back to null,
            // and no later test writes into this file.
            Log.Logger = new System.Diagnostics.TextWriterTraceListener(crashes);
            try
            {
                Log.UnhandledException(new InvalidOperationException("went wrong"));
                using (var reader = new StreamReader(new FileStream(crashes, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    Assert.Contains("UNHANDLED EXCEPTION: System.InvalidOperationException: went wrong", reader.ReadToEnd());
            }
            finally
            {
                Log.Logger.Close();
                Log.Logger = null;
            }
        }

        [Fact]
        public void LockHoldsTheMonitorUntilDisposed()
        {
            var guarded = new object();
            using (new Lock(guarded))
            {
                Assert.True(Monitor.IsEntered(guarded));
                // Monitor locks are re-entrant, so TryEnter has to come from a second thread to
                // show that the lock is really held.
                var other = new Thread(() => Assert.False(Monitor.TryEnter(guarded)));
                other.Start();
                other.Join();
            }
            Assert.False(Monitor.IsEntered(guarded));
        }

        [Fact]
        public void CryptoRandomStaysBelowItsBound()
        {
            var random = CryptoRandom.Instance;
            for (var i = 0; i < 200; i++)
            {
                // The bound is exclusive: Next(1) can only return 0, and Next(3) only 0 to 2.
                Assert.Equal(0, random.Next(1));
                var n = random.Next(3);
                Assert.InRange(n, 0, 2);
                Assert.InRange(random.NextDouble(), 0.0, 1.0);
            }
            Assert.Throws<ArgumentOutOfRangeException>(() => random.Next(-1));
        }

        [Fact]
        public void CounterInitMakesItsFolderAndCounts()
        {
            var folder = Path.Combine(Path.GetTempPath(), "counters-" + Guid.NewGuid());
            // Counter is set up through static members, so this call configures counting for the
            // whole process.
            Counter.Init(folder, 3600, new RecordingLogger());
            Assert.True(Counter.Enabled);
            Assert.True(Directory.Exists(Counter.PerformanceFolder));
            // Init creates the performance folder under the folder it was given.
            Assert.StartsWith(folder, Counter.PerformanceFolder);

            var counter = EventCounter.Get(typeof(LanlavelTests), "Events");
            // Get hands back the same counter for the same type and name, and GetCounters lists it
            // next to a GC counter.
            Assert.Same(counter, EventCounter.Get(typeof(LanlavelTests), "Events"));
            Assert.Contains(counter, Counter.GetCounters());
            Assert.Contains(Counter.GetCounters(), c => c is GcCounter);
            counter.Increment();
            counter.Increment();
            // The private field is read by reflection: two increments show 2, and Tick resets it
            // to 0.
            var current = typeof(EventCounter).GetField("current", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.Equal(2L, current.GetValue(counter));
            counter.Tick();
            Assert.Equal(0L, current.GetValue(counter));

            // Deltas pairs neighbours: {3,5,9} gives 5-3=2 and 9-5=4, one value fewer than the
            // input.
            Assert.Equal(new long[] { 2, 4 }, Counter.Deltas(new long[] { 3, 5, 9 }));
            double average;
            long min, max;
            // For {1,3} the mean is 2 and each value lies 1 away. The squared deviations sum to 2,
            // and dividing by n-1 = 1 gives 2, so the result is sqrt(2), compared to 6 decimal
            // places.
            Assert.Equal(Math.Sqrt(2), Counter.Stddev(new long[] { 1, 3 }, out average, out min, out max), 6);
            Assert.Equal(2.0, average);
            Assert.Equal(1, min);
            Assert.Equal(3, max);
        }
    }
}
