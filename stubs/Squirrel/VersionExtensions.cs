// Stand-in for Squirrel's version helpers (the framework is not served here).
namespace Squirrel;

public static class VersionExtensions
{
    public static SemanticVersion ToSemanticVersion(this string version) => SemanticVersion.Parse(version);
}
