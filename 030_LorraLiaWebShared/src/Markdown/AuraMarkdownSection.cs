namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// Part of a rendered document that starts at a top-level heading; level 0 is the text before the
/// first heading.
/// </summary>
public sealed record AuraMarkdownSection
{
    public string Id { get; init; } = string.Empty;

    public string Title { get; init; } = string.Empty;

    public int Level { get; init; }

    public string Html { get; init; } = string.Empty;
}
