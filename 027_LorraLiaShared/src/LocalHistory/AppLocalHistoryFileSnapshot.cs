/*
 * Immutable record pairing a file path and revision id with its last-modified time and raw bytes.
 */
using TordaLor.IO;

namespace LorraLia.Shared.LocalHistory;

public sealed record AppLocalHistoryFileSnapshot
{
    public OSPath Path { get; init; }

    public AppLocalHistoryRevisionId RevisionId { get; init; }

    public System.DateTimeOffset LastModifiedUtc { get; init; }

    /// <summary>
    /// Record equality compares this array by reference, not by its bytes.
    /// </summary>
    public byte[] Content { get; init; }
}
