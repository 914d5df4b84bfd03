/*
 * Keeps the most recently used values, up to a capacity; setting a new key past it forgets the
 * least recently used one.
 */
using System.Collections.Generic;

public class MRUCache<K, V>
{
	private readonly int capacity;
	private readonly MRU<K, V> values = new MRU<K, V>();
	private readonly LinkedList<K> order = new LinkedList<K>();

	public MRUCache(int capacity = 256)
	{
		this.capacity = capacity;
	}

	public void Set(K key, V value)
	{
		if (values.ContainsKey(key))
			order.Remove(key);
		values[key] = value;
		order.AddFirst(key);
		if (order.Count > capacity)
		{
			values.Remove(order.Last.Value);
			order.RemoveLast();
		}
	}

	public bool TryGetValue(K key, out V value)
	{
		if (!values.TryGetValue(key, out value))
			return false;
		order.Remove(key);
		order.AddFirst(key);
		return true;
	}
}
