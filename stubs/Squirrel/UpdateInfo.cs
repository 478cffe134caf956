// Stand-in for Squirrel's update info (the framework is not served here): the outcome of a check, the running
// version and the newest release of the update source above it (null when up to date).
namespace Squirrel;

public sealed class UpdateInfo
{
    public UpdateInfo(Version currentVersion, ReleaseEntry futureReleaseEntry)
    {
        CurrentVersion = currentVersion;
        FutureReleaseEntry = futureReleaseEntry;
    }

    public Version CurrentVersion { get; }

    public ReleaseEntry FutureReleaseEntry { get; }

    public bool IsUpToDate => FutureReleaseEntry == null;
}
