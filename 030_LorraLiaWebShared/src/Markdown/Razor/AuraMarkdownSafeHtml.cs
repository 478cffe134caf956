/*
 * Result of rendering Markdown to HTML, with sanitizer and validation details; every property is
 * get-only, so it is fixed once built.
 */
using System.Collections.Generic;

namespace LorraLia.Web.Shared.Markdown.Razor;

public sealed partial class AuraMarkdownSafeHtml
{
    public bool IsEmpty { get; }

    public bool IsSanitized { get; }

    public string SanitizerName { get; }

    public IReadOnlyList<string> ValidationMessages { get; }

    public bool HasValidationMessages { get; }

    public bool HasOpenTrailingCodeFence { get; }
}
