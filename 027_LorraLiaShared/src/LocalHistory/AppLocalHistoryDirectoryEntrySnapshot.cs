/*
 * Immutable record describing one directory entry: its path, name, directory flag, length and
 * last-modified time.
 */
using TordaLor.IO;

namespace LorraLia.Shared.LocalHistory;

public sealed record AppLocalHistoryDirectoryEntrySnapshot
{
    public OSPath Path { get; init; }

    public string Name { get; init; }

    public bool IsDirectory { get; init; }

    public long Length { get; init; }

    public System.DateTimeOffset LastModifiedUtc { get; init; }
}
