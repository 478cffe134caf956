/*
 * Turns a request whose URL resolves to a YouTube video into an Embedded media result. The iframe
 * is not built here: the result carries a factory that the caller runs later with its own
 * HtmlDocument. That factory points the iframe at the canonical embed URL and sets title, lazy
 * loading, fullscreen, referrer policy, size and class defaults. It then copies over each request
 * attribute whose name passes the name filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace LorraLia.Web.Shared.Markdown;

public sealed class AuraMarkdownEmbeddedMediaHandler : IAuraMarkdownMediaHandler
{
    public bool TryHandle(AuraMarkdownMediaRequest request, out AuraMarkdownMediaResult result)
    {
        result = AuraMarkdownMediaResult.Empty;

        // When the URL is not a recognised YouTube link, the result stays Empty and false lets the
        // dispatcher try the next handler.
        if (!AuraMarkdownMediaUrl.TryResolveEmbeddedMedia(request.Url, out var media))
        {
            return false;
        }

        result = new AuraMarkdownMediaResult(
            AuraMarkdownMediaKind.Embedded,
            media.EmbedUrl,
            document =>
            {
                var iframe = document.CreateElement("iframe");
                iframe.SetAttributeValue("src", media.EmbedUrl);
                // A null attribute map is treated as empty, so the lookups and the loop below work
                // without null checks.
                var attributes = request.Attributes ?? new Dictionary<string, string>();
                iframe.SetAttributeValue("title", attributes.TryGetValue("title", out var title)
                    ? title
                    : media.DefaultLabel);
                iframe.SetAttributeValue("loading", "lazy");
                iframe.SetAttributeValue("allowfullscreen", "true");
                iframe.SetAttributeValue("referrerpolicy", "strict-origin-when-cross-origin");
                iframe.SetAttributeValue("width", attributes.TryGetValue("width", out var width) ? width : "560");
                iframe.SetAttributeValue("height", attributes.TryGetValue("height", out var height) ? height : "315");
                iframe.SetAttributeValue("class", "lorralia-embedded-media");
                // This loop runs after the defaults, so an allowed key such as width, title or
                // class replaces the value set above, while src is never overwritten.
                foreach (var (key, value) in attributes)
                {
                    SetAttributeValue(iframe, key, value);
                }
                return iframe;
            });
        return true;
    }

    private static void SetAttributeValue(HtmlNode element, string key, string value)
    {
        if (IsAllowedAttributeName(key))
        {
            element.SetAttributeValue(key, value);
        }
    }

    /// <summary>
    /// A name passes only if it is non-blank, made only of ASCII letters, digits, '-' or '_', does
    /// not start with "on", and is not src, srcdoc or href. For example, "data-id" passes while
    /// "onclick" and "SRC" do not.
    /// </summary>
    private static bool IsAllowedAttributeName(string key)
    {
        return !string.IsNullOrWhiteSpace(key) &&
               key.All(ch => char.IsAsciiLetterOrDigit(ch) || ch is '-' or '_') &&
               !key.StartsWith("on", StringComparison.OrdinalIgnoreCase) &&
               !key.Equals("src", StringComparison.OrdinalIgnoreCase) &&
               !key.Equals("srcdoc", StringComparison.OrdinalIgnoreCase) &&
               !key.Equals("href", StringComparison.OrdinalIgnoreCase);
    }
}
