using Microsoft.CodeAnalysis;

namespace LorraLia.Web.Repl.Shared;

/// <summary>
/// One file of a REPL project; the project keys its files by DocumentId.
/// </summary>
public sealed record CodeFile
{
    public required string FullPath { get; init; }

    public required string Content { get; init; }

    public required DocumentId DocumentId { get; init; }

    public bool IsReadOnly { get; init; }
}
