/*
 * Immutable commit options; unless set, the message is a fixed text, the author a new default
 * instance and the kind Change.
 */
namespace LorraLia.Shared.LocalHistory;

public sealed record AppLocalHistoryCommitRequest
{
    public string Message { get; init; } = "Local history snapshot";

    public AppLocalHistoryAuthor Author { get; init; } = new();

    public AppLocalHistoryRevisionKind Kind { get; init; } = AppLocalHistoryRevisionKind.Change;

    public bool AllowEmptyRevision { get; init; }
}
