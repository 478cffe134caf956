/*
 * Turns a markdown request into a structured document. It parses with an extended pipeline,
 * rewrites media fences and, optionally, standalone media links. It then renders to HTML with
 * custom container and table renderers and sanitizes the result. Headings, sections, plain text,
 * SEO data, media and links are all taken from the sanitized HTML, which each helper loads into
 * its own HtmlAgilityPack document. The pipelines are static and shared by all calls.
 */
using HtmlAgilityPack;
using Markdig;
using Markdig.Extensions.CustomContainers;
using Markdig.Extensions.Tables;
using Markdig.Renderers;
using Markdig.Renderers.Html;
using Markdig.Renderers.Html.Inlines;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using System.Net;
using System.Text.RegularExpressions;

namespace LorraLia.Web.Shared.Markdown;

public sealed partial class AuraMarkdownService : IAuraMarkdownService
{
    /// <summary>
    /// Used by NormalizeWhitespace to collapse any run of whitespace into one space.
    /// </summary>
    private static readonly Regex SpaceRegex = new(@"\s+", RegexOptions.Compiled);
    /// <summary>
    /// Used only for parsing. It adds emphasis extras, footers, media links and custom containers
    /// on top of the options in RenderPipeline.
    /// </summary>
    private static readonly MarkdownPipeline ParsePipeline = CreatePipeline();
    /// <summary>
    /// Used only to set up the HTML renderer in PipelineRenderHtml.
    /// </summary>
    private static readonly MarkdownPipeline RenderPipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().UseGenericAttributes().DisableHtml().Build();
    /// <summary>
    /// Shared empty result returned by SplitSections when there are no headings.
    /// </summary>
    private static readonly IReadOnlyList<AuraMarkdownSection> EmptySections = [];

    public AuraMarkdownDocument Render(AuraMarkdownRenderRequest request)
    {
        var diagnostics = new List<AuraMarkdownDiagnostic>();
        var document = Markdig.Markdown.Parse(request.Markdown, ParsePipeline);
        // Both transforms get the parsed tree and the shared diagnostics list before rendering, so
        // whatever they produce goes through the sanitizer.
        AuraMarkdownTransform.TransformMediaFences(document, request.Options, diagnostics);

        if (request.Options.ConvertStandaloneMediaLinks)
        {
            AuraMarkdownTransform.TransformStandaloneMediaLinks(document, request.Options, diagnostics);
        }

        // This value is rendered HTML taken before sanitizing, and it is returned as
        // FilteredMarkdown.
        var filteredMarkdown = PipelineRenderHtml(document);
        var sanitized = AuraMarkdownHtmlSanitizer.Sanitize(filteredMarkdown, request.BaseUri, request.Options.AddSafeRelToExternalLinks, request.Options.OpenExternalLinksInNewTab);
        // Every later step reads the sanitized HTML, so the extracted data describe what is
        // actually displayed.
        var headings = ExtractHeadings(sanitized.SanitizedHtml);
        var sections = SplitSections(sanitized.SanitizedHtml, headings);
        var plainText = GetPlainText(sanitized.SanitizedHtml);
        var seoDescription = BuildSeoDescription(plainText);
        var seoImageUrl = GetFirstImageUrl(sanitized.SanitizedHtml, request.BaseUri);
        var metadata = new AuraMarkdownSeoMetadata
        {
            Title = headings.FirstOrDefault()?.Text ?? request.SourceId,
            Description = seoDescription,
            ImageUrl = seoImageUrl,
        };

        // Transform diagnostics come first, then the sanitizer's. ValidationMessages keeps the
        // same order.
        var allDiagnostics = diagnostics
            .Concat(sanitized.Diagnostics)
            .ToArray();
        return new AuraMarkdownDocument
        {
            Markdown = request.Markdown,
            SanitizedHtml = sanitized.SanitizedHtml,
            FilteredMarkdown = filteredMarkdown,
            PlainText = plainText,
            Sections = sections,
            Headings = headings,
            Media = ExtractMedia(sanitized.SanitizedHtml),
            Links = ExtractLinks(sanitized.SanitizedHtml, request.BaseUri),
            Diagnostics = allDiagnostics,
            ValidationMessages = allDiagnostics.Select(x => x.Message).ToArray(),
            HasOpenTrailingCodeFence = HasOpenTrailingCodeFence(request.Markdown),
            BaseUri = request.BaseUri,
            SourceId = request.SourceId,
            Seo = metadata,
        };
    }

    private static MarkdownPipeline CreatePipeline()
    {
        var pipelineBuilder = new MarkdownPipelineBuilder()
            .UseAdvancedExtensions()
            .UseGenericAttributes()
            .DisableHtml()
            .UseEmphasisExtras()
            .UseFooters()
            .UseMediaLinks()
            .UseCustomContainers();

        return pipelineBuilder.Build();
    }

    private static string PipelineRenderHtml(MarkdownDocument document)
    {
        using var writer = new StringWriter();
        var renderer = new HtmlRenderer(writer);
        RenderPipeline.Setup(renderer);
        // The replacements must follow Setup, because Setup registers the default container and
        // table renderers that Replace swaps out.
        renderer.ObjectRenderers.Replace<HtmlCustomContainerRenderer>(new AuraCustomContainerRenderer());
        renderer.ObjectRenderers.Replace<HtmlTableRenderer>(new AuraResponsiveTableRenderer());
        // Link URLs pass through unchanged, except that null becomes an empty string.
        renderer.LinkRewriter = link => link ?? string.Empty;
        renderer.Render(document);
        // The writer is flushed so that ToString returns all of the rendered output.
        renderer.Writer.Flush();
        return writer.ToString();
    }

    /// <summary>
    /// The index that numbers generated ids counts every heading element, including blank ones
    /// removed later. For example, if the second of three headings is blank and none has an id, the
    /// result has two headings with ids aura-md-heading-1 and aura-md-heading-3. An id attribute
    /// already on a heading is kept.
    /// </summary>
    private static IReadOnlyList<AuraMarkdownHeading> ExtractHeadings(string html)
    {
        var doc = new HtmlDocument();
        doc.LoadHtml(html);

        return doc.DocumentNode
            .Descendants()
            .Where(x => x.NodeType == HtmlNodeType.Element)
            .Where(x => x.Name is "h1" or "h2" or "h3" or "h4" or "h5" or "h6")
            .Select((node, index) => new
            {
                Tag = node.Name,
                Text = NormalizeWhitespace(WebUtility.HtmlDecode(node.InnerText)),
                Id = string.IsNullOrWhiteSpace(node.GetAttributeValue("id", string.Empty))
                    ? $"aura-md-heading-{index + 1}"
                    : node.GetAttributeValue("id", string.Empty),
            })
            .Where(x => !string.IsNullOrWhiteSpace(x.Text))
            .Select(x => new AuraMarkdownHeading(
                Id: x.Id,
                Text: x.Text,
                Level: x.Tag switch
                {
                    "h1" => 1,
                    "h2" => 2,
                    "h3" => 3,
                    "h4" => 4,
                    "h5" => 5,
                    _ => 6,
                }))
            .ToArray();
    }

    /// <summary>
    /// Only top-level nodes are walked, so a heading nested inside another element does not start a
    /// section. Content before the first top-level heading becomes an intro at level 0. Section ids
    /// use the section count at flush time: with an intro, the first heading section is
    /// aura-md-section-1; without one, it is aura-md-section-0.
    /// </summary>
    private static IReadOnlyList<AuraMarkdownSection> SplitSections(string html, IReadOnlyList<AuraMarkdownHeading> headings)
    {
        if (headings.Count == 0)
        {
            return EmptySections;
        }

        var doc = new HtmlDocument();
        doc.LoadHtml(html);
        var root = doc.DocumentNode;
        var sections = new List<AuraMarkdownSection>();
        var currentTitle = string.Empty;
        var currentLevel = 0;
        var currentNodes = new List<HtmlNode>();

        void FlushIntroOrSection()
        {
            var sectionHtml = BuildNodeHtml(currentNodes);
            if (string.IsNullOrWhiteSpace(sectionHtml))
            {
                return;
            }

            sections.Add(new AuraMarkdownSection
            {
                Id = currentLevel == 0 ? "aura-md-intro" : $"aura-md-section-{sections.Count}",
                Title = currentTitle,
                Level = currentLevel,
                Html = sectionHtml,
            });
        }

        foreach (var child in root.ChildNodes)
        {
            if (child.NodeType == HtmlNodeType.Element && child.Name is "h1" or "h2" or "h3" or "h4" or "h5" or "h6")
            {
                FlushIntroOrSection();
                // The buffer is cleared only after the flush. The heading node is then added as
                // the first node of its own section.
                currentNodes.Clear();

                currentTitle = NormalizeWhitespace(WebUtility.HtmlDecode(child.InnerText));
                currentLevel = child.Name switch
                {
                    "h1" => 1,
                    "h2" => 2,
                    "h3" => 3,
                    "h4" => 4,
                    "h5" => 5,
                    _ => 6,
                };

                currentNodes.Add(child);
                continue;
            }

            currentNodes.Add(child);
        }

        // Flushes the content that follows the last heading.
        FlushIntroOrSection();

        // If every chunk was blank, the whole root HTML is returned as a single intro section.
        if (sections.Count == 0)
        {
            return [
                new AuraMarkdownSection
                {
                    Id = "aura-md-intro",
                    Title = string.Empty,
                    Level = 0,
                    Html = root.InnerHtml,
                },
            ];
        }

        return sections;
    }

    /// <summary>
    /// Writes the outer HTML of each node, in order, into one string.
    /// </summary>
    private static string BuildNodeHtml(IReadOnlyList<HtmlNode> nodes)
    {
        using var stringWriter = new StringWriter();
        foreach (var childNode in nodes)
        {
            childNode.WriteTo(stringWriter);
        }

        return stringWriter.ToString();
    }

    private static string GetPlainText(string html)
    {
        var doc = new HtmlDocument();
        doc.LoadHtml(html);
        return NormalizeWhitespace(WebUtility.HtmlDecode(doc.DocumentNode.InnerText));
    }

    /// <summary>
    /// Text longer than 240 characters is cut at 240, trailing whitespace is trimmed and an
    /// ellipsis is added. For example, 300 characters become at most 241, and the cut can fall
    /// inside a word.
    /// </summary>
    private static string BuildSeoDescription(string plainText)
    {
        if (string.IsNullOrWhiteSpace(plainText))
        {
            return string.Empty;
        }

        const int maxLength = 240;
        if (plainText.Length <= maxLength)
        {
            return plainText;
        }

        return plainText[..maxLength].TrimEnd() + "…";
    }

    /// <summary>
    /// Takes the first img with a non-blank src, in document order, and resolves it against
    /// baseUri. The result is empty when there is no such image or when ResolveUrl returns null.
    /// </summary>
    private static string GetFirstImageUrl(string html, Uri baseUri)
    {
        var doc = new HtmlDocument();
        doc.LoadHtml(html);

        var image = doc.DocumentNode
            .Descendants("img")
            .Select(x => x.GetAttributeValue("src", string.Empty))
            .FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));

        return image is null ? string.Empty : AuraMarkdownHtmlSanitizer.ResolveUrl(image, baseUri)?.ToString() ?? string.Empty;
    }

    private static string NormalizeWhitespace(string value)
    {
        // Trims first, then collapses inner whitespace. For example, " a \n b " becomes "a b".
        return SpaceRegex.Replace(value.Trim(), " ");
    }
}
