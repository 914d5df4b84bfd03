namespace Lanlavel.Base {
  /// <summary>
  ///   This class describes the current version of a specific subsystem.
  /// </summary>
  public abstract class Version {
    public const int HIGH    = 0;
    public const int FEATURE = 0;
    public const int PATCH   = 0;
    public const int BUILD   = 0;

    public static string DisplayString {
      get{return string.Format("{0}.{1}.{2}.{3}", HIGH, FEATURE, PATCH, BUILD);}
    }
  }
}
