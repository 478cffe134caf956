using System.Net;
using AngleSharp.Dom;

namespace LorraLia.Blazor.Shared.Controls;

public partial class ShareDescriptionViewer
{
    /// <summary>
    /// The node's text with HTML entities decoded and the outer whitespace trimmed; null when it has
    /// no text.
    /// </summary>
    private static string FormatDomElement(INode node)
    {
        var text = node?.TextContent;
        return string.IsNullOrWhiteSpace(text) ? null : WebUtility.HtmlDecode(text).Trim();
    }
}
