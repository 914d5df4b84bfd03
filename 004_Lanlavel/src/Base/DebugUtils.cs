using System.Diagnostics;

namespace Lanlavel.Base {
  /// <summary>
  ///   Collection of debugging helper methods.
  /// </summary>
  public abstract class DebugUtils {

    /// <summary>
    ///   Call break into the attached debugger, if one is attached  otherwise
    ///   continue.
    /// </summary>
    public static void BreakIfDebugger() {
      if(Debugger.IsAttached)
        Debugger.Break();
    }
  }
}
