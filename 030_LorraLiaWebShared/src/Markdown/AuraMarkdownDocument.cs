using System.Collections.Generic;

namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// Output of a full markdown render; HasOpenTrailingCodeFence is set when the text ends inside an
/// unclosed code fence.
/// </summary>
public sealed partial record AuraMarkdownDocument(
    string SanitizedHtml,
    string PlainText,
    AuraMarkdownSeoMetadata Seo,
    IReadOnlyList<AuraMarkdownHeading> Headings,
    IReadOnlyList<AuraMarkdownMedia> Media,
    IReadOnlyList<AuraMarkdownLink> Links,
    IReadOnlyList<string> ValidationMessages,
    bool HasOpenTrailingCodeFence);
