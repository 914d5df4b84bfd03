/*
 * Declares an empty Dictionary subclass that adds no behaviour of its own.
 */
using System.Collections.Generic;

public class MRU<T, U> : Dictionary<T, U> { }
