/*
 * A media item found in the markdown: its kind, URL, alt text and optional size.
 */
namespace LorraLia.Web.Shared.Markdown;

public sealed record AuraMarkdownMedia(
    AuraMarkdownMediaKind Kind,
    string Url,
    string AltText,
    int? Width,
    int? Height);
