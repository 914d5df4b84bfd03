/*
 * Logs a row of caller-supplied values on each Tick. Init stores a sorted map from column name to
 * value getter and builds the header as Index, Date, then the keys in sorted order. Tick calls
 * each getter in that same order, so values line up under their names as long as the map's keys do
 * not change after Init.
 */
using System.Collections.Generic;
using System.Threading;
using System;
using System.Diagnostics;
using System.Linq;
using Lanlavel.Base;

namespace Lanlavel.Performance
{
	public class GenericCounter : Counter
	{
		CsvFile csv;

		long tick;
		Process proc = Process.GetCurrentProcess();

        SortedDictionary<string,Func<object>> _counters;

		public GenericCounter (Type type, string name) : base (type, name)
		{}

        public void Init(SortedDictionary<string, Func<object>> counters)
        {
            // A second Init is ignored with a warning, keeping the first header and getters.
            if (csv != null)
            {
                Logger.Warning("Counter already init! {0}", Type + "." + Name);
                return;
            }

            _counters = counters;

            var baseSignature = new[] { "Index", "Date" };
            var names = from c in _counters
                        select c.Key;
            var signature = (from s in baseSignature.Concat(names)
                             select s).ToArray();

            csv = new CsvFile(Type + "." + Name, signature);
        }

		public override void Tick()
		{
            // Ticks before Init write nothing.
            if (csv == null)
                return;

            object[] data;

            try
            {
                var baseData = new object[]
                {
                    Interlocked.Increment(ref tick),
                    DateTime.UtcNow,
                };
                data = (from d in baseData.Concat(from c in _counters
                                                 select c.Value())
                        select d).ToArray();
                csv.Write(data);
            }
            catch (Exception e) {
                // A throwing getter drops the whole row. The index was already incremented, so it
                // skips a number.
                Logger.Error("Error in Generic Logger: {0}", e);
            }
		}

		public static new Counter Create (Type type, string name)
        {
			return new GenericCounter (type, name);
		}
		
		public static new GenericCounter Get (Type type, string name)
		{
			return (GenericCounter)Counter.Get (type, name, Create);
        }
    }
}
