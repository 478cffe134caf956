/*
 * Produces string identifiers, optionally timestamped or prefixed, for callers needing unique
 * names.
 */
using System.Reactive.Subjects;

namespace TordaLor.Services;

public interface IUniqueIdGenerator
{
    string Next();

    string NextWithTimestamp(bool includeTimestamp);

    string Next(string prefix);
}
