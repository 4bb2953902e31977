/// <summary>
/// The build's version strings: BuildVersion is the "major.minor.patch" compared with the
/// server's, BuildId the one shown in the about box.
/// </summary>
public static class BuildInfo
{
	public const string BuildVersion = "1.0.0";
	public const string BuildNumber = "1";
	public static string BuildId { get { return BuildVersion + " (" + BuildNumber + ")"; } }
}
