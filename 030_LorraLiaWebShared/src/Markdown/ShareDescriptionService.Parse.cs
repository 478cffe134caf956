using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// Splits a share description into common text and per-language sections ("::: lang-en" up to a
/// closing ":::") and lists its media: image syntax with optional generic attributes, e.g.
/// <c>![Logo](logo.png){purpose=logo opacity=0.5 order=1 poster=p.png}</c>.
/// </summary>
public sealed partial class ShareDescriptionService
{
    private static readonly Regex LanguageOpenRegex = new(@"^\s*:::\s*lang[-: ]\s*(?<lang>[A-Za-z]{2,8}(-[A-Za-z0-9]{1,8})*)\s*$", RegexOptions.Compiled);
    private static readonly Regex ContainerCloseRegex = new(@"^\s*:::\s*$", RegexOptions.Compiled);
    private static readonly Regex MediaRegex = new(@"!\[(?<alt>[^\]]*)\]\((?<url>[^)\s]+)(\s+""[^""]*"")?\)(\{(?<attrs>[^}]*)\})?", RegexOptions.Compiled);

    public ShareDescriptionDocument Parse(ShareDescriptionParseRequest request)
    {
        var original = request?.Markdown ?? string.Empty;
        var requestedLanguage = request?.PreferredLanguage ?? string.Empty;
        var diagnostics = new List<string>();

        var common = new StringBuilder();
        var sections = new List<ShareDescriptionLanguageSection>();
        string currentLanguage = null;
        var currentSection = new StringBuilder();
        foreach (var line in original.Replace("\r\n", "\n").Split('\n'))
        {
            var open = LanguageOpenRegex.Match(line);
            if (currentLanguage == null && open.Success)
            {
                currentLanguage = open.Groups["lang"].Value;
                currentSection.Clear();
                continue;
            }

            if (currentLanguage != null && ContainerCloseRegex.IsMatch(line))
            {
                sections.Add(new ShareDescriptionLanguageSection(currentLanguage, currentSection.ToString().Trim('\n')));
                currentLanguage = null;
                continue;
            }

            (currentLanguage == null ? common : currentSection).Append(line).Append('\n');
        }

        if (currentLanguage != null)
        {
            diagnostics.Add($"Language section `{currentLanguage}` is not closed");
            sections.Add(new ShareDescriptionLanguageSection(currentLanguage, currentSection.ToString().Trim('\n')));
        }

        var commonMarkdown = common.ToString().Trim('\n');
        var selected = SelectSection(sections, requestedLanguage);
        var selectedMarkdown = JoinMarkdown(commonMarkdown, selected?.Markdown);
        return new ShareDescriptionDocument
        {
            OriginalMarkdown = original,
            FullMarkdown = JoinMarkdown(new[] { commonMarkdown }.Concat(sections.Select(x => x.Markdown)).ToArray()),
            CommonMarkdown = commonMarkdown,
            SelectedMarkdown = selectedMarkdown,
            RequestedLanguage = requestedLanguage,
            SelectedLanguage = selected?.Language ?? string.Empty,
            Media = ParseMedia(selectedMarkdown, diagnostics),
            LanguageSections = sections,
            Diagnostics = diagnostics,
        };
    }

    /// <summary>
    /// Exact tag first, then the same primary language ("en" for "en-US"), then the first section.
    /// </summary>
    private static ShareDescriptionLanguageSection SelectSection(IReadOnlyList<ShareDescriptionLanguageSection> sections, string requestedLanguage)
    {
        if (sections.Count == 0)
        {
            return null;
        }

        var primary = requestedLanguage.Split('-')[0];
        return sections.FirstOrDefault(x => string.Equals(x.Language, requestedLanguage, StringComparison.OrdinalIgnoreCase))
               ?? sections.FirstOrDefault(x => !string.IsNullOrEmpty(primary) && string.Equals(x.Language.Split('-')[0], primary, StringComparison.OrdinalIgnoreCase))
               ?? sections[0];
    }

    private static IReadOnlyList<ShareDescriptionMedia> ParseMedia(string markdown, List<string> diagnostics)
    {
        var result = new List<ShareDescriptionMedia>();
        foreach (Match match in MediaRegex.Matches(markdown))
        {
            var url = match.Groups["url"].Value;
            if (!AuraMarkdownMediaHandlers.IsSafeHttpOrRelativeUrl(url))
            {
                diagnostics.Add($"Media `{url}` is not a http(s) or relative URL");
                continue;
            }

            var attributes = ParseAttributes(match.Groups["attrs"].Value);
            var purpose = ShareDescriptionMediaPurpose.Carousel;
            if (attributes.TryGetValue("purpose", out var purposeText) && !Enum.TryParse(purposeText, ignoreCase: true, out purpose))
            {
                diagnostics.Add($"Media purpose `{purposeText}` is not known");
                purpose = ShareDescriptionMediaPurpose.Carousel;
            }

            var opacity = attributes.TryGetValue("opacity", out var opacityText) && double.TryParse(opacityText, NumberStyles.Float, CultureInfo.InvariantCulture, out var opacityValue)
                ? Math.Clamp(opacityValue, 0, 1)
                : 1;
            var order = attributes.TryGetValue("order", out var orderText) && int.TryParse(orderText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var orderValue)
                ? orderValue
                : result.Count;
            var kind = AuraMarkdownMediaUrl.TryResolveEmbeddedMedia(url, out _)
                ? ShareDescriptionMediaKind.Embedded
                : AuraMarkdownMediaUrl.IsVideoExtension(AuraMarkdownMediaUrl.GetMediaExtension(url))
                    ? ShareDescriptionMediaKind.Video
                    : ShareDescriptionMediaKind.Image;
            attributes.TryGetValue("poster", out var poster);
            result.Add(new ShareDescriptionMedia(kind, purpose, url, match.Groups["alt"].Value, poster ?? string.Empty, opacity, order, match.Value));
        }

        return result.OrderBy(x => x.Order).ToArray();
    }

    private static Dictionary<string, string> ParseAttributes(string text)
    {
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var part in text.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var separator = part.IndexOf('=');
            if (separator > 0)
            {
                result[part[..separator]] = part[(separator + 1)..].Trim('"');
            }
        }

        return result;
    }

    private static string JoinMarkdown(params string[] parts)
    {
        return string.Join("\n\n", parts.Where(x => !string.IsNullOrWhiteSpace(x)));
    }
}
