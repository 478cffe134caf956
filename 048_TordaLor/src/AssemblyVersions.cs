internal sealed class AssemblyVersions
{
	internal const string ProductVersion = "6.5.1.0";

	internal const string CompatibilityVersion = "3.4.0.0";
}
