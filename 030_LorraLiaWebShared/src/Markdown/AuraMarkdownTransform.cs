using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using Markdig.Helpers;
using Markdig.Renderers.Html;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// Rewrites the parsed markdown tree before rendering: media fences and links that stand alone in a
/// paragraph become the HTML built by the media handlers.
/// </summary>
internal static class AuraMarkdownTransform
{
    /// <summary>
    /// A fenced block without an info string that holds only a link to a video file or a video site
    /// becomes the player; its generic attributes are passed to the media handler.
    /// </summary>
    public static void TransformMediaFences(MarkdownDocument document, AuraMarkdownRenderOptions options, List<AuraMarkdownDiagnostic> diagnostics)
    {
        foreach (var block in document.Descendants<FencedCodeBlock>().ToArray())
        {
            if (!string.IsNullOrWhiteSpace(block.Info))
            {
                continue;
            }

            var lines = block.Lines.Lines?
                .Take(block.Lines.Count)
                .Select(x => x.Slice.ToString().Trim())
                .Where(x => !string.IsNullOrEmpty(x))
                .ToArray() ?? [];
            if (lines is not [var url] || !IsMediaUrl(url))
            {
                continue;
            }

            var request = new AuraMarkdownMediaRequest(url, null, IsImageSyntax: false, GetAttributes(block));
            if (!TryReplace(block, request))
            {
                diagnostics.Add(new AuraMarkdownDiagnostic("media-unsupported", $"Media `{url}` is not supported"));
            }
        }
    }

    /// <summary>
    /// A paragraph holding only a link to a video file or a video site becomes the player; image
    /// syntax is left to the markdown renderer.
    /// </summary>
    public static void TransformStandaloneMediaLinks(MarkdownDocument document, AuraMarkdownRenderOptions options, List<AuraMarkdownDiagnostic> diagnostics)
    {
        foreach (var paragraph in document.Descendants<ParagraphBlock>().ToArray())
        {
            var inlines = paragraph.Inline?
                .Where(x => !(x is LiteralInline literal && literal.Content.IsEmptyOrWhitespace()) && x is not LineBreakInline)
                .ToArray();
            if (inlines is not [LinkInline { IsImage: false } link] || string.IsNullOrWhiteSpace(link.Url))
            {
                continue;
            }

            if (!IsMediaUrl(link.Url))
            {
                continue;
            }

            var label = string.Concat(link.Descendants<LiteralInline>().Select(x => x.Content.ToString()));
            if (!TryReplace(paragraph, new AuraMarkdownMediaRequest(link.Url, label, IsImageSyntax: false, GetAttributes(link))))
            {
                diagnostics.Add(new AuraMarkdownDiagnostic("media-unsupported", $"Media link `{link.Url}` is not supported"));
            }
        }
    }

    private static bool IsMediaUrl(string url)
    {
        return AuraMarkdownMediaUrl.TryResolveEmbeddedMedia(url, out _) ||
               AuraMarkdownMediaUrl.IsVideoExtension(AuraMarkdownMediaUrl.GetMediaExtension(url));
    }

    private static IReadOnlyDictionary<string, string> GetAttributes(MarkdownObject markdownObject)
    {
        return markdownObject.TryGetAttributes()?.Properties?
            .Where(x => x.Value != null)
            .ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);
    }

    private static bool TryReplace(Block block, AuraMarkdownMediaRequest request)
    {
        if (!AuraMarkdownMediaHandlers.TryHandle(request, out var result) || block.Parent is not { } parent)
        {
            return false;
        }

        var htmlDocument = new HtmlDocument();
        var html = result.CreateNode(htmlDocument).OuterHtml;
        var htmlBlock = new HtmlBlock(null)
        {
            Type = HtmlBlockType.NonInterruptingBlock,
            Lines = new StringLineGroup(1),
        };
        htmlBlock.Lines.Add(new StringSlice(html));

        var index = parent.IndexOf(block);
        parent.RemoveAt(index);
        parent.Insert(index, htmlBlock);
        return true;
    }
}
