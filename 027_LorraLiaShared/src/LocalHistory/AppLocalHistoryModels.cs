/*
 * Records that let local history track files through caller-supplied read and write delegates, as
 * text with an encoding or as raw bytes. They also describe one stored revision and carry the
 * arguments for a history window that lists revisions for a set of paths. The window can hand a
 * chosen revision back through a callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TordaLor.IO;

namespace LorraLia.Shared.LocalHistory;

public sealed record AppLocalHistoryTrackedTextFileRegistration
{
    /// <summary>
    /// Unlike the delegates, Path is not required and stays at its default value when omitted.
    /// </summary>
    public OSPath Path { get; init; }

    public required Func<string> ReadContent { get; init; }

    public required Action<string> WriteContent { get; init; }

    /// <summary>
    /// Content is read as UTF-8 unless another encoding is set.
    /// </summary>
    public Encoding Encoding { get; init; } = Encoding.UTF8;
}

public sealed record AppLocalHistoryTrackedFileRegistration
{
    public OSPath Path { get; init; }

    public required Func<byte[]> ReadContent { get; init; }

    public required Action<byte[]> WriteContent { get; init; }
}

public sealed record AppLocalHistoryRevisionInfo
{
    public AppLocalHistoryRevisionId Id { get; init; }

    public long RevisionNumber { get; init; }

    public AppLocalHistoryRevisionKind Kind { get; init; }

    public string Message { get; init; } = string.Empty;

    public AppLocalHistoryAuthor Author { get; init; } = AppLocalHistoryAuthor.Local;

    public DateTimeOffset TimestampUtc { get; init; }

    public OSPath ScopePath { get; init; }

    /// <summary>
    /// Starts empty rather than null, so callers can iterate it without a check.
    /// </summary>
    public IReadOnlyList<OSPath> Paths { get; init; } = [];
}

public sealed record AppLocalHistoryWindowArgs
{
    public required IAppLocalHistory History { get; init; }

    public required IReadOnlyList<OSPath> Paths { get; init; }

    public string Title { get; init; } = "Local History";

    public OSPath InitialSelectedPath { get; init; }

    /// <summary>
    /// The no-op defaults let a window be built without wiring either callback.
    /// </summary>
    public Action RefreshPendingState { get; init; } = static () => { };

    public Action<AppLocalHistoryRevisionInfo, string> ApplyRevision { get; init; } = static (_, _) => { };
}
