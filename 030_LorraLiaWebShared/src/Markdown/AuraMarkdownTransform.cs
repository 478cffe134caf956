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
    /// Info string of a fenced block that holds media: the first non-empty line is the URL, the
    /// following "key=value" lines are attributes ("label" gives the link text).
    /// </summary>
    public const string MediaFenceInfo = "media";

    public static void TransformMediaFences(MarkdownDocument document, AuraMarkdownRenderOptions options, List<AuraMarkdownDiagnostic> diagnostics)
    {
        foreach (var block in document.Descendants<FencedCodeBlock>().ToArray())
        {
            if (!string.Equals(block.Info, MediaFenceInfo, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var lines = block.Lines.Lines?
                .Take(block.Lines.Count)
                .Select(x => x.Slice.ToString().Trim())
                .Where(x => !string.IsNullOrEmpty(x))
                .ToArray() ?? [];
            if (lines.Length == 0)
            {
                diagnostics.Add(new AuraMarkdownDiagnostic("media-empty", "Media block has no URL"));
                continue;
            }

            var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in lines.Skip(1))
            {
                var separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    diagnostics.Add(new AuraMarkdownDiagnostic("media-attribute", $"Media attribute `{line}` is not in key=value form"));
                    continue;
                }

                attributes[line[..separator].Trim()] = line[(separator + 1)..].Trim();
            }

            attributes.Remove("label", out var label);
            var request = new AuraMarkdownMediaRequest(lines[0], label, IsImageSyntax: true, attributes);
            if (!TryReplace(block, request))
            {
                diagnostics.Add(new AuraMarkdownDiagnostic("media-unsupported", $"Media `{lines[0]}` is not supported"));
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

            var isMedia = AuraMarkdownMediaUrl.TryResolveEmbeddedMedia(link.Url, out _) ||
                          AuraMarkdownMediaUrl.IsVideoExtension(AuraMarkdownMediaUrl.GetMediaExtension(link.Url));
            if (!isMedia)
            {
                continue;
            }

            var label = string.Concat(link.Descendants<LiteralInline>().Select(x => x.Content.ToString()));
            var attributes = link.TryGetAttributes()?.Properties?
                .Where(x => x.Value != null)
                .ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);
            if (!TryReplace(paragraph, new AuraMarkdownMediaRequest(link.Url, label, IsImageSyntax: false, attributes)))
            {
                diagnostics.Add(new AuraMarkdownDiagnostic("media-unsupported", $"Media link `{link.Url}` is not supported"));
            }
        }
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
