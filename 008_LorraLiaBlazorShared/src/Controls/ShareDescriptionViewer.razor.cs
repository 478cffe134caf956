/*
 * Turns description HTML into cleaned HTML, plain text and header image sources, using AngleSharp
 * to parse and edit a DOM. The static helpers share no state, and each parses its own copy of the
 * input string. One helper pulls images out of header blocks and returns their sources. Another
 * later strips only the images whose sources are on a given list. A third walks styled divs to
 * split text into header and body parts. The component itself only starts code highlighting on its
 * first render.
 */
using System.Net;
using System.Text;
using System.Reactive.Disposables;
using System.Text.RegularExpressions;
using LorraLia.Blazor.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Microsoft.JSInterop;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.Controls;

public partial class ShareDescriptionViewer : BlazorReactiveComponent
{
    [Inject]
    public required ICodeHighlightService CodeHighlightService { get; init; }
    
    [Parameter]
    public string MarkdownText { get; set; } = string.Empty;

    [Parameter]
    public bool HideImages { get; set; }

    [Parameter]
    public bool EnableCodeHighlighting { get; set; } = true;

    [Parameter]
    public bool EnableCodeCopyButton { get; set; } = true;

    public string Text { get; private set; } = string.Empty;
    public string Header { get; private set; } = string.Empty;
    public string HtmlText { get; private set; } = string.Empty;
    public string HtmlRaw { get; private set; } = string.Empty;
    public string[] Images { get; private set; } = [];

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            await CodeHighlightService.InitializeOnDemandAsync();
        }
    }

    /// <summary>
    /// Finalization is suppressed before the base class runs its own asynchronous disposal.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        GC.SuppressFinalize(this);
        await base.DisposeAsync();
    }

    /// <summary>
    /// Both outputs stay empty for blank input. Header roots are the first element matching
    /// "#header, .header" and the first ".spoiler-header". Each root loses all its img elements,
    /// and their non-blank src values are collected without duplicates. A root left with no links
    /// is removed entirely, then the document is serialized.
    /// </summary>
    public static void ExtractHeaderImagesFromHtml(string html, out string cleanedHtml, out string[] imageSrc)
    {
        cleanedHtml = string.Empty;
        imageSrc = [];

        if (string.IsNullOrWhiteSpace(html))
        {
            return;
        }

        var document = new HtmlParser().ParseDocument(html);
        var headerCandidates = new List<IElement>();
        var styleHeaderRoot = document.QuerySelector("#header, .header");
        if (styleHeaderRoot != null)
        {
            headerCandidates.Add(styleHeaderRoot);
        }

        var spoilerHeaderRoot = document.QuerySelector(".spoiler-header");
        if (spoilerHeaderRoot != null)
        {
            headerCandidates.Add(spoilerHeaderRoot);
        }

        // Distinct stops a root from being processed twice when both queries return the same
        // element object.
        foreach (var headerRoot in headerCandidates.Distinct())
        {
            // ToArray takes a snapshot first, so removing images does not disturb the enumeration.
            foreach (var image in headerRoot.GetElementsByTagName("img").ToArray())
            {
                // The list is rebuilt for each image: sources "a.png", missing and "a.png" end as
                // ["a.png"], because a missing src becomes empty and is filtered out.
                imageSrc = imageSrc
                    .Append(image.GetAttribute("src") ?? String.Empty)
                    .Distinct()
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .ToArray();
                image.Remove();
            }

            // Roots that hold links are kept, so only their images go and the links stay visible.
            if (headerRoot.GetElementsByTagName("a").Length <= 0)
            {
                headerRoot.Remove();
            }
        }

        cleanedHtml = document.ToHtml();
    }

    /// <summary>
    /// Unlike the extraction helper, this checks every element matching each selector, not only the
    /// first, and leaves the header elements in place. Only images whose src is on the list are
    /// removed.
    /// </summary>
    public static string RemoveHeaderImagesFromPresentedHtml(string html, IReadOnlyCollection<string> headerImages)
    {
        if (string.IsNullOrWhiteSpace(html) || headerImages.Count == 0)
        {
            return html;
        }

        // Sources and src attribute values are both HTML-encoded before comparison, so a raw "a&b"
        // matches a src attribute whose value reads "a&b".
        var normalizedHeaderImages = headerImages
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .Select(WebUtility.HtmlEncode)
            .Distinct()
            .ToArray();
        if (normalizedHeaderImages.Length == 0)
        {
            return html;
        }

        var document = new HtmlParser().ParseDocument(html);
        string? cleanedHtml = null;
        var removedAny = false;
        foreach (var selector in new[] { "#header", ".header", ".spoiler-header" })
        {
            foreach (var scopedRoot in document.QuerySelectorAll(selector))
            {
                foreach (var image in scopedRoot.GetElementsByTagName("img").ToArray())
                {
                    var source = image.GetAttribute("src");
                    if (string.IsNullOrWhiteSpace(source) || !normalizedHeaderImages.Contains(WebUtility.HtmlEncode(source)))
                    {
                        continue;
                    }

                    image.Remove();
                    removedAny = true;
                }
            }
        }

        // Serializing only after a removal means unchanged input comes back as the original string
        // rather than the parser's rebuilt document.
        if (removedAny)
        {
            cleanedHtml = document.ToHtml();
        }

        return cleanedHtml ?? html;
    }
    
    /// <summary>
    /// All outputs stay empty for blank input. cleanedHtml is the parsed document serialized
    /// without edits. Text comes from div elements with a non-blank style attribute. A div whose id
    /// is exactly "header" feeds the header text, and every other such div feeds the description.
    /// </summary>
    public static void ParseDescriptionHtml(string html, out string cleanedHtml, out string cleanedText, out string cleanedTextHeader)
    {
        cleanedHtml = String.Empty;
        cleanedText = String.Empty;
        cleanedTextHeader = String.Empty;
        if (String.IsNullOrWhiteSpace(html))
        {
            return;
        }
        
        var document = new HtmlParser().ParseDocument(html);

        // Depth-first walk over every element from body down. Children are pushed in document
        // order, so siblings are popped and visited last-first.
        void treeWalkDom(IDocument doc, Action<IElement>? callback)
        {
            var walkStack = new Stack<IElement>();
            walkStack.Push(doc.Body);

            while (walkStack.Count > 0)
            {
                var child = walkStack.Pop();
                callback?.Invoke(child);
                foreach (var childNode in child.ChildNodes)
                {
                    if (childNode is not IElement childElement)
                    {
                        continue;
                    }

                    walkStack.Push(childElement);
                }
            }
        }
        
        cleanedHtml = document.ToHtml();

        var descriptionBuilder = new StringBuilder();
        var headerBuilder = new StringBuilder();
        treeWalkDom(document, item =>
            {
                if (!string.Equals(item.LocalName, "div", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                var styleAttribute = item.Attributes.FirstOrDefault(x => string.Equals(x.Name, "style", StringComparison.OrdinalIgnoreCase));
                if (styleAttribute == null || String.IsNullOrWhiteSpace(styleAttribute.Value))
                {
                    return;
                }

                var selectedBuilder = item.Id == "header" ? headerBuilder : descriptionBuilder;
                // For each nested div, only its first child node is formatted, and null or empty
                // results are dropped.
                var formattedDivContents = item.GetElementsByTagName("div")
                                               .SelectMany(selfContents => selfContents.ChildNodes.Take(1))
                                               .Select(FormatDomElement)
                                               .WhereNotNull()
                                               .Where(y => !string.IsNullOrEmpty(y));

                foreach (var formattedDivContent in formattedDivContents)
                {
                    selectedBuilder.AppendLine(formattedDivContent);
                }

                // The builder is shared across all divs, so this whole-block fallback only applies
                // until that builder first receives any text.
                if (selectedBuilder.Length == 0)
                {
                    var formattedBlockText = FormatDomElement(item);
                    if (!String.IsNullOrWhiteSpace(formattedBlockText))
                    {
                        selectedBuilder.AppendLine(formattedBlockText);
                    }
                }

                // A blank line after each contributing block separates it from the next.
                if (selectedBuilder.Length > 0)
                {
                    selectedBuilder.AppendLine();
                }
            });

        // Runs of blank lines collapse into a single blank line, so "a\n\n\n\nb" becomes "a", two
        // newlines, then "b". Trim then strips leading and trailing whitespace.
        var regexRemoveMultipleEmptyLines = new Regex("(\\n\\s*\\n)+");
        cleanedText = regexRemoveMultipleEmptyLines.Replace(descriptionBuilder.ToString(), Environment.NewLine + Environment.NewLine).Trim();
        cleanedTextHeader = regexRemoveMultipleEmptyLines.Replace(headerBuilder.ToString(), Environment.NewLine + Environment.NewLine).Trim();
    }
}
