internal sealed class VersionConstants
{
    internal const string ProductVersion = "6.5.1.0";
    internal const string LegacyVersion = "3.4.0.0";
}
