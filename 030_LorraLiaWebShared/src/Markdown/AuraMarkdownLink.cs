/*
 * A link found in the markdown: its URL, text and whether it points outside the site.
 */
namespace LorraLia.Web.Shared.Markdown;

public sealed record AuraMarkdownLink(string Url, string Text, bool IsExternal);
