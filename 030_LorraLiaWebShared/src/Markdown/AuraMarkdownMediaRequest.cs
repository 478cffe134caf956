/*
 * Input to a media handler: the URL, the label, whether image syntax was used, and extra
 * attributes.
 */
using System.Collections.Generic;

namespace LorraLia.Web.Shared.Markdown;

public sealed record AuraMarkdownMediaRequest(
    string Url,
    string Label,
    bool IsImageSyntax,
    IReadOnlyDictionary<string, string> Attributes);
