/*
 * Handles two kinds of request. YouTube links become the same iframe that the embedded handler
 * builds. URLs ending in mp4, webm or ogv become a video element with controls, size defaults, the
 * filtered request attributes and a fallback link inside it. Both paths go through TryCreateNode,
 * which wraps the factory into a result only if the URL passes the shared check. In the default
 * order the embedded handler runs first, so the YouTube branch here matters only when this handler
 * comes earlier in a custom list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace LorraLia.Web.Shared.Markdown;

public sealed class AuraMarkdownNativeVideoMediaHandler : IAuraMarkdownMediaHandler
{
    public bool TryHandle(AuraMarkdownMediaRequest request, out AuraMarkdownMediaResult result)
    {
        result = AuraMarkdownMediaResult.Empty;

        var attributes = request.Attributes ?? new Dictionary<string, string>();
        // The label is used only as the text of the fallback link.
        var label = !string.IsNullOrWhiteSpace(request.Label) ? request.Label : request.Url;

        // The URL passed on is the built https embed URL, not the original request URL.
        if (AuraMarkdownMediaUrl.TryResolveEmbeddedMedia(request.Url, out var embeddedMedia))
        {
            return TryCreateNode(
                AuraMarkdownMediaKind.Embedded,
                embeddedMedia.EmbedUrl,
                document =>
                {
                    var iframe = document.CreateElement("iframe");
                    iframe.SetAttributeValue("src", embeddedMedia.EmbedUrl);
                    iframe.SetAttributeValue("title", attributes.TryGetValue("title", out var title)
                        ? title
                        : embeddedMedia.DefaultLabel);
                    iframe.SetAttributeValue("loading", "lazy");
                    iframe.SetAttributeValue("allowfullscreen", "true");
                    iframe.SetAttributeValue("referrerpolicy", "strict-origin-when-cross-origin");
                    // Width and height are copied as written, with no integer parsing. The
                    // attribute loop below sets them again if they are present.
                    iframe.SetAttributeValue("width", attributes.TryGetValue("width", out var width) ? width : "560");
                    iframe.SetAttributeValue("height", attributes.TryGetValue("height", out var height) ? height : "315");
                    iframe.SetAttributeValue("class", "lorralia-embedded-media");
                    foreach (var (key, value) in attributes)
                    {
                        SetAttributeValue(iframe, key, value);
                    }
                    return iframe;
                },
                out result);
        }

        // When the extension is not a video format, the && short-circuits, TryCreateNode never
        // runs, and the result stays Empty.
        var extension = AuraMarkdownMediaUrl.GetMediaExtension(request.Url);
        return AuraMarkdownMediaUrl.IsVideoExtension(extension) && TryCreateNode(
            AuraMarkdownMediaKind.NativeVideo,
            request.Url,
            document =>
            {
                var video = document.CreateElement("video");
                video.SetAttributeValue("src", request.Url);
                video.SetAttributeValue("controls", "controls");
                // The defaults of 480 and 360 hold only when the request gives no width or height.
                video.SetAttributeValue("width", attributes.TryGetValue("width", out var width) ? width : "480");
                video.SetAttributeValue("height", attributes.TryGetValue("height", out var height) ? height : "360");
                video.SetAttributeValue("class", "lorralia-native-video");
                // This loop runs after the defaults, so allowed keys override them. src stays the
                // request URL.
                foreach (var (key, value) in attributes)
                {
                    SetAttributeValue(video, key, value);
                }

                // The anchor sits inside the video element as fallback content. It links to the
                // original URL with the label as its text.
                var fallback = document.CreateElement("a");
                fallback.SetAttributeValue("href", request.Url);
                fallback.AppendChild(document.CreateTextNode(label));
                video.AppendChild(fallback);
                return video;
            },
            out result);
    }

    /// <summary>
    /// The factory is stored without being run; it runs only when the caller invokes CreateNode. A
    /// URL that fails the check gives Empty and false.
    /// </summary>
    private static bool TryCreateNode(
        AuraMarkdownMediaKind kind,
        string url,
        System.Func<HtmlDocument, HtmlNode> createNode,
        out AuraMarkdownMediaResult result)
    {
        result = AuraMarkdownMediaResult.Empty;
        if (!AuraMarkdownMediaHandlers.IsSafeHttpOrRelativeUrl(url))
        {
            return false;
        }

        result = new AuraMarkdownMediaResult(kind, url, createNode);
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
    /// A name passes only if it is non-blank, has only ASCII letters, digits, '-' or '_', does not
    /// start with "on", and is not src, srcdoc or href.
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
