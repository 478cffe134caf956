/*
 * Immutable record describing one change: its kind, the affected path, a previous path and whether
 * the entry is a directory.
 */
using TordaLor.IO;

namespace LorraLia.Shared.LocalHistory;

public sealed record AppLocalHistoryChangeInfo
{
    public AppLocalHistoryChangeKind Kind { get; init; }

    public OSPath Path { get; init; }
    
    public OSPath PreviousPath { get; init; }

    public bool IsDirectory { get; init; }
}
