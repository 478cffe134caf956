using TordaLor;

namespace LorraLia.Shared.LocalHistory;

/// <summary>
/// Init-only properties: change an author with a with-expression.
/// </summary>
public sealed record AppLocalHistoryAuthor
{
    public string Name { get; init; }

    public string Email { get; init; }
}
