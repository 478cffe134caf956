/*
 * Immutable records that carry embedded media details, render options, render requests and SEO
 * metadata for the markdown service, plus a standalone HTML renderer. Properties use `init` and
 * start as empty strings, so an unset field is never null. AuraMarkdownService.Render reads
 * AuraMarkdownRenderRequest and its options, and fills AuraMarkdownSeoMetadata from the sanitized
 * HTML. The Deconstruct methods let callers unpack records positionally.
 */
using Markdig;

namespace LorraLia.Web.Shared.Markdown;

public sealed record AuraMarkdownEmbeddedMedia
{
    /// <summary>
    /// A single shared instance in which every string member is an empty string.
    /// </summary>
    public static readonly AuraMarkdownEmbeddedMedia Empty = new();

    public string ProviderKey { get; init; } = string.Empty;

    public string ProviderDisplayName { get; init; } = string.Empty;

    public string MediaId { get; init; } = string.Empty;

    public string SourceUrl { get; init; } = string.Empty;

    public string CanonicalUrl { get; init; } = string.Empty;

    public string EmbedUrl { get; init; } = string.Empty;

    public string ThumbnailUrl { get; init; } = string.Empty;

    public string DefaultLabel { get; init; } = string.Empty;

    /// <summary>
    /// Outputs all eight properties in declaration order, so positional patterns and tuple targets
    /// must list them in that order.
    /// </summary>
    public void Deconstruct(
        out string ProviderKey,
        out string ProviderDisplayName,
        out string MediaId,
        out string SourceUrl,
        out string CanonicalUrl,
        out string EmbedUrl,
        out string ThumbnailUrl,
        out string DefaultLabel)
    {
        ProviderKey = this.ProviderKey;
        ProviderDisplayName = this.ProviderDisplayName;
        MediaId = this.MediaId;
        SourceUrl = this.SourceUrl;
        CanonicalUrl = this.CanonicalUrl;
        EmbedUrl = this.EmbedUrl;
        ThumbnailUrl = this.ThumbnailUrl;
        DefaultLabel = this.DefaultLabel;
    }
}

public static class AuraMarkdownPresentation
{
    /// <summary>
    /// Builds a new pipeline on every call. With DisableHtml, raw HTML in the markdown is not
    /// parsed as HTML. No sanitizing step runs here, unlike AuraMarkdownService.Render.
    /// </summary>
    public static string Render(AuraMarkdownDocument document)
    {
        var markdownPipeline = new MarkdownPipelineBuilder()
            .UseAdvancedExtensions()
            .UseGenericAttributes()
            .DisableHtml()
            .Build();

        // A null Markdown is replaced by an empty string before it is passed to Markdig.
        return Markdig.Markdown.ToHtml(document.Markdown ?? string.Empty, markdownPipeline);
    }
}

public sealed record AuraMarkdownRenderOptions
{
    public static AuraMarkdownRenderOptions Default { get; } = new();

    /// <summary>
    /// Defaults to true. AuraMarkdownService.Render passes this flag and OpenExternalLinksInNewTab
    /// to the HTML sanitizer.
    /// </summary>
    public bool AddSafeRelToExternalLinks { get; init; } = true;

    public bool OpenExternalLinksInNewTab { get; init; }

    /// <summary>
    /// Defaults to true. When false, the service skips the standalone media link transform, but
    /// media fences are still transformed.
    /// </summary>
    public bool ConvertStandaloneMediaLinks { get; init; } = true;
}

public sealed record AuraMarkdownRenderRequest(string Markdown)
{
    /// <summary>
    /// Used to resolve link and image URLs during sanitizing and extraction. The default is a
    /// localhost root.
    /// </summary>
    public Uri BaseUri { get; init; } = new("https://localhost/");

    /// <summary>
    /// Becomes the SEO title when the rendered HTML contains no non-empty heading.
    /// </summary>
    public string SourceId { get; init; } = string.Empty;

    public AuraMarkdownRenderOptions Options { get; init; } = AuraMarkdownRenderOptions.Default;
}

public sealed record AuraMarkdownSeoMetadata
{
    public string Title { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;

    public string ImageUrl { get; init; } = string.Empty;

    public void Deconstruct(out string Title, out string Description, out string ImageUrl)
    {
        Title = this.Title;
        Description = this.Description;
        ImageUrl = this.ImageUrl;
    }
}
