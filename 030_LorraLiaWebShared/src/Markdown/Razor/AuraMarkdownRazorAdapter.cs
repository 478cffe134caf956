using Microsoft.AspNetCore.Html;

namespace LorraLia.Web.Shared.Markdown.Razor;

/// <summary>
/// Sealed, so callers depend on IAuraMarkdownRazorAdapter for substitution.
/// </summary>
public sealed partial class AuraMarkdownRazorAdapter : IAuraMarkdownRazorAdapter;
