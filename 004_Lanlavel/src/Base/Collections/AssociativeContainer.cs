/*
 * A string-keyed dictionary of objects whose IAssociativeContainer members are guarded by a
 * ReaderWriterLock. Lookups take the reader lock and can run together, while setting, removing and
 * disposing take the writer lock. Calls made through the inherited Dictionary API bypass the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Lanlavel.Base.Collections
{
    public class AssociativeContainer : DisposableDictionary<string, object>, IAssociativeContainer
    {
        protected ReaderWriterLock rwlock = new ReaderWriterLock();

        #region IAssociativeContainer Members

        bool IAssociativeContainer.Contains(string key)
        {
            // A timeout of int.MaxValue milliseconds makes the wait effectively unbounded.
            rwlock.AcquireReaderLock(int.MaxValue);
            try
            {
                return ContainsKey(key);
            } finally
            {
                rwlock.ReleaseReaderLock();
            }
        }

        object IAssociativeContainer.this[string key]
        {
            get
            {
                rwlock.AcquireReaderLock(int.MaxValue);
                try
                {
                    object value;
                    // A missing key yields null rather than an exception, since TryGetValue leaves
                    // value at its default.
                    TryGetValue(key, out value);
                    return value;
                } finally
                {
                    rwlock.ReleaseReaderLock();
                }
            }
            set
            {
                rwlock.AcquireWriterLock(int.MaxValue);
                try
                {
                    // This resolves to the inherited Dictionary indexer, not this explicit one, so
                    // there is no recursion; it adds or overwrites.
                    this[key] = value;
                } finally
                {
                    rwlock.ReleaseWriterLock();
                }
            }
        }

        bool IAssociativeContainer.Remove(string key)
        {
            rwlock.AcquireWriterLock(int.MaxValue);
            try
            {
                return base.Remove(key);
            } finally
            {
                rwlock.ReleaseWriterLock();
            }
        }


        public override void Dispose()
        {
            rwlock.AcquireWriterLock(int.MaxValue);
            try
            {
                // Holding the writer lock keeps readers out while values are disposed and the
                // dictionary cleared.
                base.Dispose();
            } finally
            {
                rwlock.ReleaseWriterLock();
            }
        }

        #endregion
    }
}
