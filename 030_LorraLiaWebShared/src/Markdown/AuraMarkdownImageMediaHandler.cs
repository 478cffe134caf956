/*
 * Acts as the catch-all handler. It accepts any request whose URL is http, https or relative, so
 * the default handler list puts it last. The kind is ExternalImage when the request used image
 * syntax or the URL ends in an image extension, and Link otherwise. The node factory decides only
 * on IsImageSyntax. Image syntax yields a lazy-loading img with alt, size and class defaults plus
 * the filtered request attributes. Any other request yields an anchor whose text is the label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace LorraLia.Web.Shared.Markdown;

public sealed class AuraMarkdownImageMediaHandler : IAuraMarkdownMediaHandler
{
    public bool TryHandle(AuraMarkdownMediaRequest request, out AuraMarkdownMediaResult result)
    {
        result = AuraMarkdownMediaResult.Empty;

        var attributes = request.Attributes ?? new Dictionary<string, string>();
        // A blank label falls back to the URL, so both the alt text and the link text have
        // something to show.
        var label = !string.IsNullOrWhiteSpace(request.Label) ? request.Label : request.Url;
        var extension = AuraMarkdownMediaUrl.GetMediaExtension(request.Url);
        // For example, "[see](photo.PNG)" is not image syntax but has an image extension. It gets
        // kind ExternalImage, yet the factory below still builds an anchor for it.
        var mediaKind = request.IsImageSyntax || AuraMarkdownMediaUrl.IsImageExtension(extension)
            ? AuraMarkdownMediaKind.ExternalImage
            : AuraMarkdownMediaKind.Link;

        // The URL check comes after the kind is worked out. On failure the result stays Empty and
        // the method returns false.
        if (!AuraMarkdownMediaHandlers.IsSafeHttpOrRelativeUrl(request.Url))
        {
            return false;
        }

        result = new AuraMarkdownMediaResult(
            mediaKind,
            request.Url,
            document =>
            {
                if (request.IsImageSyntax)
                {
                    var img = document.CreateElement("img");
                    img.SetAttributeValue("src", request.Url);
                    img.SetAttributeValue("loading", "lazy");
                    img.SetAttributeValue("alt", attributes.TryGetValue("alt", out var alt) ? alt : label);
                    
                    // The defaults of 320 and 180 stand when the request gives no width or height.
                    // The attribute loop below sets any given value as written, just as it does
                    // for alt and class.
                    if (attributes.TryGetValue("width", out var width) && int.TryParse(width, out var widthValue))
                        img.SetAttributeValue("width", widthValue.ToString());
                    else
                        img.SetAttributeValue("width", "320");
                    if (attributes.TryGetValue("height", out var height) && int.TryParse(height, out var heightValue))
                        img.SetAttributeValue("height", heightValue.ToString());
                    else
                        img.SetAttributeValue("height", "180");
                    
                    img.SetAttributeValue("class", "lorralia-image");
                    foreach (var (key, value) in attributes)
                    {
                        SetAttributeValue(img, key, value);
                    }
                    return img;
                }

                // Any request without image syntax becomes a plain anchor, whatever its kind.
                var link = document.CreateElement("a");
                link.SetAttributeValue("href", request.Url);
                link.AppendChild(document.CreateTextNode(label));
                return link;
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
