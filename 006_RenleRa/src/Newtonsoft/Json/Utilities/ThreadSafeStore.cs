/*
 * Caches one value per key from a creator function and lets readers look up without locking.
 * Writers lock and replace the whole dictionary with an extended copy, so a reader never sees a
 * dictionary while it is being changed.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
	internal class ThreadSafeStore<TKey, TValue>
	{
		private Dictionary<TKey, TValue> _store;
		private readonly Func<TKey, TValue> _creator;
		private readonly object _lock = new object();

		public ThreadSafeStore (Func<TKey, TValue> creator)
		{
			if (creator == null)
			{
				throw new ArgumentNullException("creator");
			}

			_creator = creator;
		}

		public TValue Get (TKey key)
		{
			if (_store == null)
			{
				return AddValue(key);
			}

			TValue value;
			if (!_store.TryGetValue(key, out value))
			{
				return AddValue(key);
			}

			return value;
		}

		private TValue AddValue (TKey key)
		{
			// The creator runs outside the lock, so two threads missing the same key may both
			// create a value; the first one stored is returned to both.
			TValue value = _creator(key);

			lock (_lock)
			{
				if (_store == null)
				{
					_store = new Dictionary<TKey, TValue>();
					_store[key] = value;
				}
				else
				{
					TValue existing;
					if (_store.TryGetValue(key, out existing))
					{
						return existing;
					}

					Dictionary<TKey, TValue> newStore = new Dictionary<TKey, TValue>(_store);
					newStore[key] = value;
					_store = newStore;
				}

				return value;
			}
		}
	}
}
