internal sealed class BuildVersions
{
    internal const string AssemblyVersion = "6.5.1.0";
    internal const string LibraryVersion = "3.4.0.0";
}
