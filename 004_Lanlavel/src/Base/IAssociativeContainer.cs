using System;

using Lanlavel.Base.Errors;

namespace Lanlavel.Base {
  /// <summary>
  ///   The IAssociativeContainer interface allows objects to contain name -> value
  ///   mappings. The primary usage is to allow additional per object to be sent
  ///   along for debugging purposes.
  /// </summary>
  public interface IAssociativeContainer: IDisposable {
    /// <summary>
    ///   Allows access to the object instance by calling code.
    /// </summary>
    /// <param name="key">Name/key of the value to return.</param>
    /// <returns>The value indicated by the key or null which is the default
    ///   value.</returns>
    object this[string key] {
      get;
      set;
    }

    /// <summary>
    ///   Checks whether a value is stored under the given key.
    /// </summary>
    /// <param name="key">Name/key of the value.</param>
    /// <returns>True if the key is present.</returns>
    bool Contains(string key);

    /// <summary>
    ///   Removes the value stored under the given key.
    /// </summary>
    bool Remove(string key);
  }
}
