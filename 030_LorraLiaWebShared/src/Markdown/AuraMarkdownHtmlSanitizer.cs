using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// Sanitized markup and the notes about what was removed from it.
/// </summary>
internal sealed record AuraMarkdownSanitizeResult(string SanitizedHtml, IReadOnlyList<AuraMarkdownDiagnostic> Diagnostics);

/// <summary>
/// Allow-list sanitizer for rendered markdown: unknown elements are unwrapped, dangerous ones removed
/// with their content, and only listed attributes with safe URLs are kept.
/// </summary>
internal static class AuraMarkdownHtmlSanitizer
{
    private static readonly HashSet<string> AllowedElements = new(StringComparer.OrdinalIgnoreCase)
    {
        "p", "br", "hr", "h1", "h2", "h3", "h4", "h5", "h6", "strong", "em", "b", "i", "u", "s", "del", "ins",
        "mark", "sub", "sup", "code", "pre", "blockquote", "ul", "ol", "li", "dl", "dt", "dd", "table", "thead",
        "tbody", "tfoot", "tr", "th", "td", "caption", "a", "img", "video", "iframe", "div", "span", "figure",
        "figcaption", "abbr", "kbd", "details", "summary", "input",
    };

    private static readonly HashSet<string> RemovedWithContent = new(StringComparer.OrdinalIgnoreCase)
    {
        "script", "style", "object", "embed", "form", "link", "meta", "base", "frame", "frameset", "applet", "svg", "math", "template", "textarea", "select", "button",
    };

    private static readonly HashSet<string> AllowedAttributes = new(StringComparer.OrdinalIgnoreCase)
    {
        "id", "class", "title", "alt", "width", "height", "colspan", "rowspan", "align", "loading", "controls",
        "allowfullscreen", "referrerpolicy", "start", "lang", "href", "src", "poster", "rel", "target", "type", "checked", "disabled",
    };

    private static readonly HashSet<string> UrlAttributes = new(StringComparer.OrdinalIgnoreCase) { "href", "src", "poster" };

    public static AuraMarkdownSanitizeResult Sanitize(string html, Uri baseUri, bool addSafeRelToExternalLinks, bool openExternalLinksInNewTab)
    {
        var diagnostics = new List<AuraMarkdownDiagnostic>();
        var doc = new HtmlDocument();
        doc.LoadHtml(html ?? string.Empty);

        foreach (var node in doc.DocumentNode.Descendants().ToArray())
        {
            if (node.NodeType == HtmlNodeType.Comment)
            {
                node.Remove();
                continue;
            }

            if (node.NodeType != HtmlNodeType.Element || node.ParentNode == null)
            {
                continue;
            }

            if (RemovedWithContent.Contains(node.Name) || (node.Name == "iframe" && !IsAllowedFrameSource(node.GetAttributeValue("src", string.Empty))) ||
                (node.Name == "input" && !string.Equals(node.GetAttributeValue("type", string.Empty), "checkbox", StringComparison.OrdinalIgnoreCase)))
            {
                diagnostics.Add(new AuraMarkdownDiagnostic("unsafe-element", $"Removed <{node.Name}> element"));
                node.Remove();
                continue;
            }

            if (!AllowedElements.Contains(node.Name))
            {
                diagnostics.Add(new AuraMarkdownDiagnostic("unknown-element", $"Unwrapped <{node.Name}> element"));
                foreach (var child in node.ChildNodes.ToArray())
                {
                    node.ParentNode.InsertBefore(child, node);
                }

                node.Remove();
                continue;
            }

            foreach (var attribute in node.Attributes.ToArray())
            {
                if (!AllowedAttributes.Contains(attribute.Name))
                {
                    attribute.Remove();
                    continue;
                }

                if (UrlAttributes.Contains(attribute.Name) && ResolveUrl(WebUtilityDecode(attribute.Value), baseUri) == null)
                {
                    diagnostics.Add(new AuraMarkdownDiagnostic("unsafe-url", $"Removed unsafe {attribute.Name} of <{node.Name}>"));
                    attribute.Remove();
                }
            }

            if (node.Name == "a" && IsExternal(node.GetAttributeValue("href", string.Empty), baseUri))
            {
                if (addSafeRelToExternalLinks)
                {
                    node.SetAttributeValue("rel", "nofollow noopener noreferrer");
                }

                if (openExternalLinksInNewTab)
                {
                    node.SetAttributeValue("target", "_blank");
                }
            }
        }

        return new AuraMarkdownSanitizeResult(doc.DocumentNode.OuterHtml, diagnostics);
    }

    /// <summary>
    /// Resolves a safe http(s) or relative URL against the base; returns null for unsafe schemes.
    /// </summary>
    public static Uri ResolveUrl(string url, Uri baseUri)
    {
        if (!AuraMarkdownMediaHandlers.IsSafeHttpOrRelativeUrl(url))
        {
            return null;
        }

        if (Uri.TryCreate(url, UriKind.Absolute, out var absolute))
        {
            return absolute;
        }

        return Uri.TryCreate(baseUri ?? new Uri("https://localhost/"), url, out var resolved) ? resolved : null;
    }

    private static bool IsExternal(string href, Uri baseUri)
    {
        return Uri.TryCreate(href, UriKind.Absolute, out var uri) &&
               (baseUri == null || !string.Equals(uri.Host, baseUri.Host, StringComparison.OrdinalIgnoreCase));
    }

    private static bool IsAllowedFrameSource(string src)
    {
        return AuraMarkdownMediaUrl.TryResolveEmbeddedMedia(WebUtilityDecode(src), out var media) &&
               string.Equals(media.EmbedUrl, WebUtilityDecode(src), StringComparison.Ordinal);
    }

    private static string WebUtilityDecode(string value)
    {
        return System.Net.WebUtility.HtmlDecode(value ?? string.Empty).Trim();
    }
}
