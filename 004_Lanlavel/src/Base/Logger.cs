/*
 * Logging infrastructure plus a few locking and lifetime helpers. StandardLogger builds each line
 * and maps the level methods onto one abstract Log; PipeLogger fans entries out, and the Debug,
 * Console and File loggers write them. The static Logger formats each message on the caller's
 * thread and queues it. A background thread then hands it to every sink in Logger.Instances.
 * KeepAlive holds references in timed buckets, Lock wraps Monitor with a timeout and timing
 * counters, and Log supplies a trace listener for unhandled exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Lanlavel.Base
{
    /// <summary>
    /// All four level methods funnel into Log, so a subclass implements only Log and can use Line
    /// to build the text.
    /// </summary>
    public abstract class StandardLogger : Interfaces.ILogger
    {
        public abstract void Log(Interfaces.LoggerEntryType entryType, ObjectID objectID, string format, params object[] args);

        #region ILogger Members

        public void Error(ObjectID objectID, string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Error, objectID, format, args);
        }

        public void Warning(ObjectID objectID, string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Warning, objectID, format, args);
        }

        public void Info(ObjectID objectID, string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Info, objectID, format, args);
        }

        public void Debug(ObjectID objectID, string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Debug, objectID, format, args);
        }

        #endregion

        /// <summary>
        /// Formats in two passes. The first builds a template of UTC ISO-8601 time, thread id,
        /// level, object id and the caller's format; the second fills in args. E.g. "x={0}" with
        /// {5} on thread 7 becomes "&lt;time&gt; (7) Info: null x=5".
        /// </summary>
        protected virtual string Line(Interfaces.LoggerEntryType entryType, ObjectID objectID, string format,
                                      object[] args)
        {
            return
                string.Format(
                    string.Format("{2} ({0}) {1}: {3} {4}", Thread.CurrentThread.ManagedThreadId, entryType,
                                  DateTime.UtcNow.ToString("o"), objectID.IsNull ? "null" : objectID.ToString(), format),
                    args);
        }
    }

    /// <summary>
    /// Passes each entry on unformatted to its loggers in list order, so each receiver applies its
    /// own formatting and filtering.
    /// </summary>
    public class PipeLogger : StandardLogger
    {
        protected LinkedList<Interfaces.ILogger> loggers = new LinkedList<Interfaces.ILogger>();

        public PipeLogger() { }

        public PipeLogger(Interfaces.ILogger first)
        {
            this.loggers.AddFirst(first);
        }

        public void Add(Interfaces.ILogger logger)
        {
            this.loggers.AddLast(logger);
        }

        /// <summary>
        /// LinkedList.Remove takes out only the first matching occurrence.
        /// </summary>
        public void Remove(Interfaces.ILogger logger)
        {
            this.loggers.Remove(logger);
        }

        public override void Log(Interfaces.LoggerEntryType entryType, ObjectID objectID, string format, object[] args)
        {
            foreach (Interfaces.ILogger logger in this.loggers)
                logger.Log(entryType, objectID, format, args);
        }
    }

    public class DebugLogger : StandardLogger
    {
        #region ILogger Members

        /// <summary>
        /// The line is built outside the lock, so only the write itself is serialized.
        /// </summary>
        public override void Log(Interfaces.LoggerEntryType entryType, ObjectID objectID, string format, object[] args)
        {
            string line = Line(entryType, objectID, format, args);
            lock (this)
                System.Diagnostics.Debug.WriteLine(line);
        }

        #endregion
    }

    public class ConsoleLogger : StandardLogger
    {
        #region ILogger Members

        public override void Log(Interfaces.LoggerEntryType entryType, ObjectID objectID, string format, object[] args)
        {
            string line = Line(entryType, objectID, format, args);
            // Errors go to standard error and all other levels to standard output; the lock keeps
            // lines from interleaving.
            lock (this)
                if (entryType == Interfaces.LoggerEntryType.Error)
                    Console.Error.WriteLine(line);
                else
                    Console.Out.WriteLine(line);
        }

        #endregion
    }

    /// <summary>
    /// Appends lines to a file, optionally keeping a single entry type, and rotates the file to a
    /// ".old" copy once it reaches maxSize.
    /// </summary>
    public class FileLogger : StandardLogger
    {
        public const int DEFAULT_MAX_SIZE = 1024*1024*8; // 8 MB

        protected string fileName;
        protected long maxSize;
        protected System.IO.TextWriter writer;
        /// <summary>
        /// Counts writes between size checks; it is reset to 0 on reaching 16.
        /// </summary>
        protected int check;
        protected bool filterLogs = false;
        /// <summary>
        /// Applies only when filterLogs is set by the second constructor; then only entries of
        /// exactly this type are written.
        /// </summary>
        protected Interfaces.LoggerEntryType filterEntryType = Interfaces.LoggerEntryType.Error;

        public FileLogger(string fileName, long maxSize = DEFAULT_MAX_SIZE)
        {
            this.fileName = fileName;
            this.maxSize = maxSize;
            // Wrap runs first so an oversized file is moved aside before opening. Wrap returns
            // without opening when the file exists and is under maxSize, which is the case the
            // null check covers.
            Wrap();
            if (this.writer == null)
                this.Open();
        }

        public FileLogger(string fileName, Interfaces.LoggerEntryType filterEntryType, long maxSize = DEFAULT_MAX_SIZE)
        {
            this.fileName = fileName;
            this.filterEntryType = filterEntryType;
            this.filterLogs = true;
            this.maxSize = maxSize;
            Wrap();
            if (this.writer == null)
                this.Open();
        }

        protected void Open()
        {
            // OpenOrCreate plus seeking to the end makes writes append. FileShare.Read lets others
            // read the file but not write it while it is open.
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.OpenOrCreate,
                                                               System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);
            fs.Position = fs.Length;
            // AutoFlush pushes each line to the file as soon as it is written.
            this.writer = new System.IO.StreamWriter(fs, System.Text.Encoding.UTF8) { AutoFlush = true };
        }

        /// <summary>
        /// If the file is missing or at least maxSize, this closes the writer, deletes any ".old"
        /// copy, renames the file to ".old" and reopens, creating a fresh file. If the old copy
        /// cannot be deleted, the current file is reopened and appending goes on. A failed rename
        /// is ignored, e.g. a missing file, whose FileNotFoundException is an IOException.
        /// </summary>
        protected void Wrap()
        {
            if (System.IO.File.Exists(fileName))
            {
                System.IO.FileInfo info = new System.IO.FileInfo(fileName);
                if (info.Length < maxSize)
                    return;
            }
            if (this.writer != null)
            {
                this.writer.Close();
                this.writer = null;
            }
            string fileNameOld = fileName + ".old";
            if (System.IO.File.Exists(fileNameOld))
                try
                {
                    System.IO.File.Delete(fileNameOld);
                } catch (System.IO.IOException)
                {
                    // keep writing to the current file
                    this.Open();
                    return;
                } catch (System.UnauthorizedAccessException)
                {
                    this.Open();
                    return;
                }
            try
            {
                System.IO.File.Move(fileName, fileNameOld);
            } catch (System.IO.IOException)
            {
                // do nothing
            } catch (System.UnauthorizedAccessException)
            {
                // do nothing
            }

            this.Open();
        }

        #region ILogger Members

        public override void Log(Interfaces.LoggerEntryType entryType, ObjectID objectID, string format, object[] args)
        {
            // With filtering on, only an exact match passes; e.g. a Warning filter also drops
            // Error entries.
            if (this.filterLogs)
                if (entryType != this.filterEntryType)
                    return;
            string line = Line(entryType, objectID, format, args);
            lock (this)
            {
                // Size is checked only on every 16th entry, so the file can pass maxSize by up to
                // 15 lines before it rotates.
                if (++check == 16)
                {
                    check = 0;
                    Wrap();
                }

                this.writer.WriteLine(line);
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds strong references for a limited time in five buckets. Every 60 seconds Rotate empties
    /// bucket 0, shifts the others down one, and reuses the emptied list as the last bucket. An
    /// object added at level n is therefore released after n to n+1 minutes.
    /// </summary>
    public class KeepAlive
    {
        private static LinkedList<object>[] levels;
        /// <summary>
        /// Kept in a static field so the timer stays reachable and keeps firing.
        /// </summary>
        private static System.Threading.Timer timer;

        static KeepAlive()
        {
            levels = new LinkedList<object>[5];
            for (int i = 0; i < levels.Length; i++)
                levels[i] = new LinkedList<object>();
            // The first tick comes 60000 ms after the static constructor runs, then every 60000
            // ms.
            timer = new Timer(Rotate, null, 60000, 60000);
        }

        private static void Rotate(object state)
        {
            int levelsLength = levels.Length - 1;
            lock (typeof(KeepAlive))
            {
                LinkedList<object> tmp = levels[0];
                tmp.Clear();
                Array.Copy(levels, 1, levels, 0, levelsLength);
                levels[levelsLength] = tmp;
            }
        }

        public static void Object(object obj, int level = 1)
        {
            LinkedListNode<object> node = new LinkedListNode<object>(obj);
            // Levels above 4 are clamped to 4, so the longest hold is about five minutes.
            if (level >= levels.Length)
                level = levels.Length - 1;

            lock (typeof(KeepAlive))
                levels[level].AddLast(node);
        }
    }

    /// <summary>
    /// Enters a Monitor on the given object in the constructor and exits it in Dispose, so it is
    /// meant for a using block. It waits up to 10 seconds and throws on timeout. It records time to
    /// acquire and time held through ProcessingCounter tokens.
    /// </summary>
    public class Lock : IDisposable
    {
        private object _lock = null;
        private System.Diagnostics.Stopwatch sw;
        private Performance.ProcessingToken timeInLockToken;

        public Lock(object @lock, bool alwaysLog = false)
        {
            _lock = @lock;
            sw = System.Diagnostics.Stopwatch.StartNew();
            var preToken = new Performance.ProcessingToken(Performance.ProcessingCounter.Get(typeof(Lock), "TimeToAcquire"));
            if (!System.Threading.Monitor.TryEnter(_lock, 10000))
            {
                Logger.Error("Critical Error, Lock Timed out!  {0}", new System.Diagnostics.StackTrace(true));
                preToken.Dispose();
                // The constructor is about to throw and nobody can dispose this object, so the
                // finalizer's warning is suppressed.
                System.GC.SuppressFinalize(this);
                throw new Exception("Lock could not be aquired!");
            }
            preToken.Dispose();
            timeInLockToken = new Performance.ProcessingToken(Performance.ProcessingCounter.Get(typeof(Lock), "TimeInLock"));

            // Both checks run, so a wait over 500 ms logs an error and also a warning.
            if (sw.ElapsedMilliseconds > 500)
                Logger.Error("Lock took {0}ms to aquire!", sw.ElapsedMilliseconds);

            if (sw.ElapsedMilliseconds > 100)
                Logger.Warning("Lock took {0}ms to aquire! {1}", sw.ElapsedMilliseconds, new System.Diagnostics.StackTrace(true));
        }

        public void Dispose()
        {
            // Monitor.Exit must run on the thread that created the Lock, since that thread owns
            // the monitor.
            System.GC.SuppressFinalize(this);
            timeInLockToken.Dispose();
            System.Threading.Monitor.Exit(_lock);
        }

        /// <summary>
        /// Runs only when Dispose was never called, meaning the monitor may still be held.
        /// </summary>
        ~Lock()
        {
            Logger.Error("Critical Error in LOCK Finalizer - Lock not disposed of!");
        }
    }

    /// <summary>
    /// Writes unhandled exceptions through a TraceListener that is chosen lazily on first use or
    /// can be replaced.
    /// </summary>
    public class Log
    {
        public static object _lock = new object();
        public static void UnhandledException(Exception ex)
        {
            // Flushing right away gets the text out even if the process ends soon after.
            Logger.WriteLine(String.Format("{0}: UNHANDLED EXCEPTION: {1}", DateTime.UtcNow, ex));
            Logger.Flush();
        }

        public static void Trace(string trace)
        {
        }

        private static System.Diagnostics.TraceListener logger;
        public static System.Diagnostics.TraceListener Logger
        {
            get
            {
                if (logger == null)
                {
                    lock (_lock)
                    {
                        if (logger == null)
                        {
                            try
                            {
                                // Used only as a probe: if reading the console window height
                                // throws, the file listener below is chosen instead.
                                Console.WindowHeight.ToString();
                                logger = new System.Diagnostics.ConsoleTraceListener();
                            }
                            catch
                            {
                                var process = System.Diagnostics.Process.GetCurrentProcess();
                                // The file sits in the application base directory and is named
                                // from process name and id, e.g.
                                // "app.1234.UnhandledExceptions.log".
                                logger = new System.Diagnostics.TextWriterTraceListener(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, process.ProcessName + "." + process.Id + ".UnhandledExceptions.log"));
                            }
                        }
                    }
                }
                return logger;
            }
            set
            {
                // Replaces the listener under the same lock used when creating it.
                lock (_lock)
                    logger = value;
            }
        }
    }

    /// <summary>
    /// Asynchronous front end for logging. Log formats on the caller's thread and enqueues the
    /// result, and a background thread drains the queue into every ILogger in the static Instances
    /// list. Instances starts empty, so nothing is written until sinks are added.
    /// </summary>
    public class Logger : Interfaces.ILogger
    {
        private System.Collections.Generic.Queue<LogItem> queue = new Queue<LogItem>();
        private object _queueLock = new object();

        /// <summary>
        /// Each Logger starts its own worker thread that loops forever; IsBackground keeps that
        /// thread from holding the process open.
        /// </summary>
        public Logger()
        {
            new Thread(new ThreadStart(ProcessLogQueue)) { IsBackground = true }.Start();
        }

        public static List<Interfaces.ILogger> Instances { get; private set; }

        public static Logger Instance { get; private set; }

        static Logger()
        {
            Instance = new Logger();
            Instances = new List<Interfaces.ILogger>();
        }

        public static void Log(Interfaces.LoggerEntryType type, string format, params object[] args)
        {
            Instance.Log(type, ObjectID.Null, format, args);
        }

        public static void Info(string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Info, format, args);
        }

        public static void Warning(string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Warning, format, args);
        }

        public static void Debug(string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Debug, format, args);
        }

        /// <summary>
        /// Appends the caller's stack trace as one more argument with a matching placeholder; e.g.
        /// "failed {0}" with one arg becomes "failed {0}{1}".
        /// </summary>
        public static void Error(string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Error, format + "{" + args.Length + "}", args.Concat(new object[] { new System.Diagnostics.StackTrace(true) }).ToArray());
        }

        public void Log(Interfaces.LoggerEntryType type, ObjectID id, string format, params object[] args)
        {
            lock (_queueLock)
            {
                // A bad format throws here, in the caller, and the queued item carries the
                // finished text as its single argument under "{0}".
                queue.Enqueue(new LogItem(type, id, "{0}", new[] { string.Format(format, args) }));
            }
        }

        class LogItem
        {
            public Interfaces.LoggerEntryType Type { get; private set; }
            public ObjectID Id { get; private set; }
            public string Format { get; private set; }
            public object[] Args { get; private set; }

            public System.Diagnostics.Stopwatch Stopwatch { get; private set; }

            public LogItem(Interfaces.LoggerEntryType type, ObjectID id, string format, object[] args)
            {
                Type = type;
                Id = id;
                Format = format;
                Args = args;

                Stopwatch = System.Diagnostics.Stopwatch.StartNew();
            }
        }

        /// <summary>
        /// Dequeues one item under the lock and delivers it outside, so callers can keep enqueueing
        /// while sinks are slow; an empty queue means a 10 ms sleep.
        /// </summary>
        void ProcessLogQueue()
        {
            while (true)
            {
                LogItem item = null;
                bool sleep = false;
                lock (_queueLock)
                {
                    if (queue.Count > 0)
                        item = queue.Dequeue();
                    else
                        sleep = true;
                }

                if (sleep)
                {
                    System.Threading.Thread.Sleep(10);
                    continue;
                }

                var args = item.Args;
                var format = item.Format;
                var type = item.Type;
                var id = item.Id;

                // Items from Log always carry one argument; this branch handles an item with none,
                // turning it into a notice plus the raw format.
                if (args == null || args.Length == 0)
                {
                    args = new string[] { "Possibly invalid log format, no  args supplied!", format };
                    format = "{0} : {1}";
                }

                // Iterates a copy of Instances, so changes to the list after the copy do not
                // affect this delivery.
                foreach (Interfaces.ILogger logger in Instances.ToArray())
                {
                    try
                    {
                        logger.Log(type, id, format, args);
                    }
                    catch (Exception ex)
                    {
                        // A failing sink does not stop delivery to the remaining sinks; the
                        // exception is printed to standard output first.
                        Console.WriteLine(ex);
                        // A failure to log an error is not logged again, or it would fail again.
                        if (type != Interfaces.LoggerEntryType.Error)
                            Error("{0}", ex);
                    }
                }
            }
        }

        #region ILogger Members

        /// <summary>
        /// The ILogger members all go through the same queued Log as the static helpers.
        /// </summary>
        public void Error(ObjectID objectID, string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Error, objectID, format, args);
        }

        public void Warning(ObjectID objectID, string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Warning, objectID, format, args);
        }

        public void Info(ObjectID objectID, string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Info, objectID, format, args);
        }

        public void Debug(ObjectID objectID, string format, params object[] args)
        {
            Log(Interfaces.LoggerEntryType.Debug, objectID, format, args);
        }

        #endregion
    }
}
