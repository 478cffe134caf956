using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using HtmlAgilityPack;

namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// Media, links and the open-fence flag of a rendered document, read from the sanitized HTML and the
/// source markdown.
/// </summary>
public sealed partial class AuraMarkdownService
{
    private static IReadOnlyList<AuraMarkdownMedia> ExtractMedia(string html)
    {
        var doc = new HtmlDocument();
        doc.LoadHtml(html);
        return doc.DocumentNode
            .Descendants()
            .Where(x => x.Name is "img" or "video" or "iframe")
            .Select(x => new AuraMarkdownMedia(
                x.Name switch
                {
                    "img" => AuraMarkdownMediaKind.ExternalImage,
                    "video" => AuraMarkdownMediaKind.NativeVideo,
                    _ => AuraMarkdownMediaKind.Embedded,
                },
                x.GetAttributeValue("src", string.Empty),
                x.GetAttributeValue("alt", null) ?? x.GetAttributeValue("title", string.Empty),
                ParseSize(x.GetAttributeValue("width", null)),
                ParseSize(x.GetAttributeValue("height", null))))
            .Where(x => !string.IsNullOrWhiteSpace(x.Url))
            .ToArray();
    }

    private static IReadOnlyList<AuraMarkdownLink> ExtractLinks(string html, Uri baseUri)
    {
        var doc = new HtmlDocument();
        doc.LoadHtml(html);
        return doc.DocumentNode
            .Descendants("a")
            .Select(x => (Href: x.GetAttributeValue("href", string.Empty), Text: NormalizeWhitespace(WebUtility.HtmlDecode(x.InnerText))))
            .Where(x => !string.IsNullOrWhiteSpace(x.Href))
            .Select(x => new AuraMarkdownLink(x.Href, x.Text, IsExternal(x.Href, baseUri)))
            .ToArray();
    }

    private static bool IsExternal(string href, Uri baseUri)
    {
        return Uri.TryCreate(href, UriKind.Absolute, out var uri) &&
               (baseUri == null || !string.Equals(uri.Host, baseUri.Host, StringComparison.OrdinalIgnoreCase));
    }

    private static int? ParseSize(string value)
    {
        return int.TryParse(value, out var result) ? result : null;
    }

    /// <summary>
    /// A fence opened by three or more backticks or tildes closes only with a line of the same
    /// character at least as long.
    /// </summary>
    private static bool HasOpenTrailingCodeFence(string markdown)
    {
        if (string.IsNullOrEmpty(markdown))
        {
            return false;
        }

        var openChar = '\0';
        var openLength = 0;
        foreach (var rawLine in markdown.Split('\n'))
        {
            var line = rawLine.TrimEnd('\r').TrimStart(' ');
            if (line.Length < 3 || (line[0] != '`' && line[0] != '~'))
            {
                continue;
            }

            var fenceChar = line[0];
            var length = line.TakeWhile(x => x == fenceChar).Count();
            if (length < 3)
            {
                continue;
            }

            if (openLength == 0)
            {
                openChar = fenceChar;
                openLength = length;
            }
            else if (fenceChar == openChar && length >= openLength && string.IsNullOrWhiteSpace(line[length..]))
            {
                openLength = 0;
            }
        }

        return openLength > 0;
    }
}
