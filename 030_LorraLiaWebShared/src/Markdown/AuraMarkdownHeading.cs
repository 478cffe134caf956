/*
 * A heading taken from the markdown: its level, text and an optional id.
 */
namespace LorraLia.Web.Shared.Markdown;

public sealed record AuraMarkdownHeading(int Level, string Text, string? Id);
