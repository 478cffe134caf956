/*
 * Kinds of local history revision, numbered implicitly from zero, so inserting a member shifts the
 * numbers after it.
 */
namespace LorraLia.Shared.LocalHistory;

public enum AppLocalHistoryRevisionKind
{
    Change,
    Save,
    Import,
    ExternalChange,
    Restore,
    Label,
    Run,
}
