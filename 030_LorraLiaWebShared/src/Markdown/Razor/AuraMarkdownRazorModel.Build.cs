using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Html;

namespace LorraLia.Web.Shared.Markdown.Razor;

/// <summary>
/// Builds the view model from a rendered document; the container class gets a modifier for each
/// state a view may style (empty, has media, has messages, open code fence).
/// </summary>
public sealed partial class AuraMarkdownRazorModel
{
    internal AuraMarkdownRazorModel(AuraMarkdownDocument document, AuraMarkdownRazorOptions options)
    {
        options ??= AuraMarkdownRazorOptions.Default;
        var names = options.ClassNames ?? AuraMarkdownRazorClassNames.Default;
        var html = document.SanitizedHtml ?? string.Empty;

        HasContent = !string.IsNullOrWhiteSpace(html);
        Media = document.Media ?? [];
        Links = document.Links ?? [];
        ValidationMessages = document.ValidationMessages ?? [];
        HasMedia = Media.Count > 0;
        HasValidationMessages = ValidationMessages.Count > 0;
        HasOpenTrailingCodeFence = document.HasOpenTrailingCodeFence;
        PlainText = document.PlainText ?? string.Empty;
        Seo = document.Seo;
        Headings = document.Headings ?? [];
        Html = new AuraMarkdownSafeHtml(!HasContent, "AuraMarkdownHtmlSanitizer", ValidationMessages, HasOpenTrailingCodeFence);
        HtmlContent = new HtmlString(html);

        ContainerClass = string.Join(' ', new[]
        {
            names.Container,
            options.AdditionalContainerClass,
            HasContent ? null : names.EmptyContainerModifier,
            HasMedia ? names.HasMediaContainerModifier : null,
            HasValidationMessages ? names.HasValidationMessagesContainerModifier : null,
            HasOpenTrailingCodeFence ? names.HasOpenCodeFenceContainerModifier : null,
        }.Where(x => !string.IsNullOrWhiteSpace(x)));
        BodyClass = names.Body;
        ValidationSummaryClass = names.ValidationSummary;
        Classes = new AuraMarkdownRazorClasses(ContainerClass, BodyClass, ValidationSummaryClass);
    }
}

public sealed partial class AuraMarkdownSafeHtml
{
    internal AuraMarkdownSafeHtml(bool isEmpty, string sanitizerName, IReadOnlyList<string> validationMessages, bool hasOpenTrailingCodeFence)
    {
        IsEmpty = isEmpty;
        IsSanitized = true;
        SanitizerName = sanitizerName;
        ValidationMessages = validationMessages;
        HasValidationMessages = validationMessages.Count > 0;
        HasOpenTrailingCodeFence = hasOpenTrailingCodeFence;
    }
}

public sealed partial class AuraMarkdownRazorAdapter
{
    private readonly IAuraMarkdownService markdownService;

    public AuraMarkdownRazorAdapter(IAuraMarkdownService markdownService)
    {
        this.markdownService = markdownService;
    }

    public AuraMarkdownRazorModel Render(AuraMarkdownRenderRequest request, AuraMarkdownRazorOptions options = null)
    {
        return CreateModel(markdownService.Render(request), options);
    }

    public AuraMarkdownRazorModel CreateModel(AuraMarkdownDocument document, AuraMarkdownRazorOptions options = null)
    {
        return new AuraMarkdownRazorModel(document, options);
    }
}
