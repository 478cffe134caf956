/*
 * Request and result records for parsing a share description. The request carries the markdown and
 * a preferred language that defaults to empty. The result holds several markdown variants
 * (original, full, common, selected), the requested and selected languages, media, per-language
 * sections and diagnostics. Strings default to empty and lists to empty collections, so unset
 * members are never null. Deconstruct outputs all nine members in declaration order.
 */
using System.Collections.Generic;

namespace LorraLia.Web.Shared.Markdown;

public sealed record ShareDescriptionParseRequest(string Markdown)
{
    public string PreferredLanguage { get; init; } = string.Empty;
}

public sealed record ShareDescriptionDocument
{
    public string OriginalMarkdown { get; init; } = string.Empty;

    public string FullMarkdown { get; init; } = string.Empty;

    public string CommonMarkdown { get; init; } = string.Empty;

    public string SelectedMarkdown { get; init; } = string.Empty;

    public string RequestedLanguage { get; init; } = string.Empty;

    public string SelectedLanguage { get; init; } = string.Empty;

    public IReadOnlyList<ShareDescriptionMedia> Media { get; init; } = [];

    public IReadOnlyList<ShareDescriptionLanguageSection> LanguageSections { get; init; } = [];

    /// <summary>
    /// Diagnostics here are plain strings, unlike the AuraMarkdownDiagnostic entries in
    /// AuraMarkdownService.
    /// </summary>
    public IReadOnlyList<string> Diagnostics { get; init; } = [];

    public void Deconstruct(
        out string OriginalMarkdown,
        out string FullMarkdown,
        out string CommonMarkdown,
        out string SelectedMarkdown,
        out string RequestedLanguage,
        out string SelectedLanguage,
        out IReadOnlyList<ShareDescriptionMedia> Media,
        out IReadOnlyList<ShareDescriptionLanguageSection> LanguageSections,
        out IReadOnlyList<string> Diagnostics)
    {
        OriginalMarkdown = this.OriginalMarkdown;
        FullMarkdown = this.FullMarkdown;
        CommonMarkdown = this.CommonMarkdown;
        SelectedMarkdown = this.SelectedMarkdown;
        RequestedLanguage = this.RequestedLanguage;
        SelectedLanguage = this.SelectedLanguage;
        Media = this.Media;
        LanguageSections = this.LanguageSections;
        Diagnostics = this.Diagnostics;
    }
}
