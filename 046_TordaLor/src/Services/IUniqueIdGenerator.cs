using System.Reactive.Subjects;

namespace TordaLor.Services;

/// <summary>
/// Produces short string ids, optionally led by a time stamp.
/// </summary>
public interface IUniqueIdGenerator
{
    string Next();

    string NextTimestamped(bool includeTimestamp);

    string Next(string prefix);
}
