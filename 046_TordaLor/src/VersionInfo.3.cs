internal sealed class VersionInfo
{
    internal const string ProductVersion = "6.5.1.0";
    internal const string FileVersion = "3.4.0.0";
}
