using System;

namespace Lanlavel.Base {
  /// <summary>
  ///   Marks a parameter as required.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public class RequiredAttribute: Attribute {
  }
}
