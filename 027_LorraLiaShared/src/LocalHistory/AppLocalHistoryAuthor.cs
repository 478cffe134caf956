using TordaLor;

namespace LorraLia.Shared.LocalHistory;

/// <summary>
/// Init-only properties: change an author with a with-expression.
/// </summary>
public sealed record AppLocalHistoryAuthor
{
    /// <summary>
    /// Author of revisions recorded by the program itself on this machine.
    /// </summary>
    public static AppLocalHistoryAuthor Local { get; } = new() { Name = "Local", Email = string.Empty };

    public string Name { get; init; }

    public string Email { get; init; }
}
