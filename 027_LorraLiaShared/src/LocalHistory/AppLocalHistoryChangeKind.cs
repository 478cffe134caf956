/*
 * Kinds of file change in the local history, numbered implicitly from zero in declaration order.
 */
namespace LorraLia.Shared.LocalHistory;

public enum AppLocalHistoryChangeKind
{
    Added,
    Modified,
    Deleted,
    Renamed,
    Copied,
    TypeChanged,
}
