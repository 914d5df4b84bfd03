/*
 * Appends rows of values to a text file from thread pool work items. Write queues work only when
 * writeEnabled is true, so rows from separate calls are not guaranteed to land in call order.
 * Inside a Lock scope on the instance, Push opens the file on first use in
 * Counter.PerformanceFolder and writes the signature as the header row. It also starts a new file
 * whenever that folder has changed, then writes the row through ToLine and flushes it.
 */
#region Using Directives

using Lanlavel.Base;

using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Globalization;

#endregion

namespace Lanlavel.Performance
{
    public class CsvFile : IDisposable
    {
        protected string file;
        protected string currentFolder;
        protected string[] signature;
        protected StreamWriter writer = null;
        protected bool writeEnabled = false;

        public CsvFile(string file, string[] signature)
        {
            this.file = file;

            this.signature = signature;
        }

        public void Write(object[] data)
        {
            if (writeEnabled)
                ThreadPool.QueueUserWorkItem(Push, data);
        }

        /// <summary>
        /// Joins values with tabs. DateTime is written as yyyy-MM-dd HH:mm:ss, and double and float
        /// get eight decimals under the invariant culture (1.5 becomes 1.50000000); null becomes
        /// the text null.
        /// </summary>
        static string ToLine(object[] line)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (object o in line) {
                if (i > 0)
                    sb.Append('\t');

                if (o is DateTime)
                    sb.Append(((DateTime)o).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
				else if (o is Double)
					sb.Append (((double)o).ToString ("F8", CultureInfo.InvariantCulture));
				else if (o is Single)
					sb.Append (((float)o).ToString ("F8", CultureInfo.InvariantCulture));
                else {
                    string s = o == null ? "null" : o.ToString ();
                    // Text containing a comma or a quote is wrapped in quotes with inner quotes
                    // doubled, so a"b becomes "a""b".
                    if (s.Contains (",") || s.Contains("\"")) {
						sb.Append ('\"');
						sb.Append (s.Replace ("\"", "\"\""));
						sb.Append ('\"');
					} else {
						sb.Append (s);
                    }
                }

                i++;
            }
            return sb.ToString();
        }

        void CreateFile()
        {
            currentFolder = Counter.PerformanceFolder;
            string path = Path.Combine(currentFolder, file + ".txt");

            // Never overwrites an existing file: tries name.txt, then name2.txt, name3.txt and so
            // on until a path is free.
            int i = 2;
            while (File.Exists(path))
            {
                path = Path.Combine(currentFolder, file + i + ".txt");
                i++;
            }

            // ~ Create Writer
            try
            {
                writer = new StreamWriter(new FileStream(path,
                    FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.UTF8);
                writer.WriteLine(ToLine(signature));
            }
            catch (Exception e)
            {
                // The writer stays null, so the next Push tries to create the file again.
                Logger.Error("CreateFile Exception: {0}", e.Message);
                writer = null;
            }
        }

        void Push(object data)
        {
            using (new Lock (this, false)) {
                if (writer == null) {
                    // ~ Create Instance
                    CreateFile();
                } else if (!currentFolder.Equals (Counter.PerformanceFolder)) {
    				// The old file is closed before a fresh one with a new header is started in
    				// the current folder.
    				writer.Dispose ();
    				CreateFile ();
    			}

                if (writer != null)
                {
                    writer.WriteLine(ToLine((object[])data));
                    writer.Flush();
                }
            }
        }
        
        public void Dispose()
        {
            if (writer != null)
                writer.Dispose ();
        }
    }
}
