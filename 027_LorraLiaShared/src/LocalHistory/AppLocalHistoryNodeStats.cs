/*
 * Immutable record of a path's state: whether it exists, plus its last access, modification and
 * commit times, each of which may be null.
 */
using System;
using TordaLor.IO;

namespace LorraLia.Shared.LocalHistory;

public sealed record AppLocalHistoryNodeStats
{
    public OSPath Path { get; init; }
    
    public bool Exists { get; init; }
        
    public DateTimeOffset? LastAccessedAtUtc { get; init; }
        
    public DateTimeOffset? LastModifiedAtUtc { get; init; }
        
    public DateTimeOffset? LastCommittedAtUtc { get; init; }
}
