using System;
using System.Collections.Generic;

namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// Source-side data of a rendered document: the markdown it came from, the sections and the
/// diagnostics the service collected. The empty constructor lets the service fill every property
/// by name.
/// </summary>
public sealed partial record AuraMarkdownDocument
{
    public AuraMarkdownDocument()
        : this(string.Empty, string.Empty, new AuraMarkdownSeoMetadata(), [], [], [], [], false)
    {
    }

    public string Markdown { get; init; } = string.Empty;

    public string FilteredMarkdown { get; init; } = string.Empty;

    public IReadOnlyList<AuraMarkdownSection> Sections { get; init; } = [];

    public IReadOnlyList<AuraMarkdownDiagnostic> Diagnostics { get; init; } = [];

    public Uri BaseUri { get; init; }

    public string SourceId { get; init; } = string.Empty;
}
