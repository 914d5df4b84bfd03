/*
 * A dictionary that owns its values: Dispose disposes each IDisposable value, then empties the
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace Lanlavel.Base.Collections
{
    public class DisposableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDisposable
    {
        #region IDisposable Members

        public virtual void Dispose()
        {
            foreach (TValue val in Values)
                if (val is IDisposable)
                    ((IDisposable) val).Dispose();
            Clear();
        }

        #endregion
    }
}
