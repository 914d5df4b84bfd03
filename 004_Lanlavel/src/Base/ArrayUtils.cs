/*
 * Static helpers for testing membership in arrays and for removing unwanted entries from lists and
 * arrays.
 */
using System;
using System.Collections.Generic;

namespace Lanlavel.Base
{
    public abstract class ArrayUtils
    {
        /// <summary>
        /// Linear scan with object.Equals, so two nulls match and otherwise entry's own Equals
        /// decides.
        /// </summary>
        public static bool Contains<T>(T[] array, T entry)
        {
            foreach (T item in array)
                if (object.Equals(entry, item))
                    return true;
            return false;
        }

        /// <summary>
        /// Changes and returns the same list; Remove is repeated until it fails, so every copy
        /// goes, e.g. [1,2,1] minus [1] gives [2].
        /// </summary>
        public static List<T> RemoveAll<T>(List<T> array, T[] remove)
        {
            if (remove.Length > 0)
                foreach (T item in remove)
                    while (array.Remove(item)) { }
            return array;
        }

        /// <summary>
        /// Builds a new array that keeps the original order, but returns the input itself when
        /// remove is empty.
        /// </summary>
        public static T[] RemoveAll<T>(T[] array, T[] remove)
        {
            if (remove.Length == 0)
                return array;
            List<T> result = new List<T>(Math.Max(0, array.Length - remove.Length));
            foreach (T item in array)
                if (!Contains<T>(remove, item))
                    result.Add(item);
            return result.ToArray();
        }
    }
}
