/// <summary>
/// Holds the client's version string as a compile-time constant.
/// </summary>
public static class SYNETORVersionInfo
{
	public const string Version = "1.0.0";
}
