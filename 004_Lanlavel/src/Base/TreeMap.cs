using System.Collections.Generic;

namespace Lanlavel.Base
{
    /// <summary>
    ///   A map kept sorted by its keys.
    /// </summary>
    public class TreeMap<K, V> : SortedDictionary<K, V>
    {
    }
}
