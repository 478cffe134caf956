namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// A note about content that was changed or dropped while rendering, such as an unsafe link.
/// </summary>
public sealed record AuraMarkdownDiagnostic(string Code, string Message);
