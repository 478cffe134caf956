/*
 * Holds the settings and result shapes for showing markdown in Razor. The options carry a set of
 * CSS class names, with a shared default, plus one extra container class. The model exposes the
 * rendered HTML, plain text, SEO data, headings, media, links, validation messages and state
 * flags.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Html;

namespace LorraLia.Web.Shared.Markdown.Razor;

public sealed record AuraMarkdownRazorOptions
{
    /// <summary>
    /// Default sets only ClassNames, so AdditionalContainerClass stays null and callers get the
    /// stock class names with no extra container class.
    /// </summary>
    public static AuraMarkdownRazorOptions Default { get; } = new() { ClassNames = AuraMarkdownRazorClassNames.Default };

    public string AdditionalContainerClass { get; init; }
    public AuraMarkdownRazorClassNames ClassNames { get; init; }
}

public sealed record AuraMarkdownRazorClassNames
{
    /// <summary>
    /// The default names share the aura-markdown block. Body and ValidationSummary add a double
    /// underscore, and the four modifiers add a double hyphen, for example aura-markdown--empty.
    /// </summary>
    public static AuraMarkdownRazorClassNames Default { get; } = new()
    {
        Container = "aura-markdown",
        Body = "aura-markdown__body",
        ValidationSummary = "aura-markdown__validation",
        EmptyContainerModifier = "aura-markdown--empty",
        HasMediaContainerModifier = "aura-markdown--has-media",
        HasValidationMessagesContainerModifier = "aura-markdown--has-validation",
        HasOpenCodeFenceContainerModifier = "aura-markdown--open-fence",
    };

    public string Container { get; init; }
    public string Body { get; init; }
    public string ValidationSummary { get; init; }
    public string EmptyContainerModifier { get; init; }
    public string HasMediaContainerModifier { get; init; }
    public string HasValidationMessagesContainerModifier { get; init; }
    public string HasOpenCodeFenceContainerModifier { get; init; }
}

/// <summary>
/// Groups three class strings for the container, body and validation summary; unlike
/// AuraMarkdownRazorClassNames it holds no modifier entries.
/// </summary>
public sealed record AuraMarkdownRazorClasses(
    string Container,
    string Body,
    string ValidationSummary);

public sealed partial class AuraMarkdownRazorModel
{
    /// <summary>
    /// Every property is get-only, so a model's values cannot change after it is constructed.
    /// </summary>
    public AuraMarkdownSafeHtml Html { get; }
    public IHtmlContent HtmlContent { get; }
    public AuraMarkdownRazorClasses Classes { get; }
    public string ContainerClass { get; }
    public string BodyClass { get; }
    public string ValidationSummaryClass { get; }
    public string PlainText { get; }
    public AuraMarkdownSeoMetadata Seo { get; }
    public IReadOnlyList<AuraMarkdownHeading> Headings { get; }
    public IReadOnlyList<AuraMarkdownMedia> Media { get; }
    public IReadOnlyList<AuraMarkdownLink> Links { get; }
    public IReadOnlyList<string> ValidationMessages { get; }
    public bool HasContent { get; }
    public bool HasMedia { get; }
    public bool HasValidationMessages { get; }
    public bool HasOpenTrailingCodeFence { get; }
}
