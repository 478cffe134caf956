using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LorraLia.Web.Shared.Markdown;

/// <summary>
/// Reads a share description as one markdown text and lists its media (markdown image syntax) in
/// the order they appear.
/// </summary>
public sealed partial class ShareDescriptionService
{
    private static readonly Regex MediaRegex = new(@"!\[(?<alt>[^\]]*)\]\((?<url>[^)\s]+)(\s+""[^""]*"")?\)", RegexOptions.Compiled);

    public ShareDescriptionDocument Parse(ShareDescriptionParseRequest request)
    {
        var markdown = request?.Markdown ?? string.Empty;
        var diagnostics = new List<string>();
        return new ShareDescriptionDocument
        {
            OriginalMarkdown = markdown,
            FullMarkdown = markdown,
            CommonMarkdown = markdown,
            SelectedMarkdown = markdown,
            RequestedLanguage = request?.PreferredLanguage ?? string.Empty,
            Media = ParseMedia(markdown, diagnostics),
            Diagnostics = diagnostics,
        };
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

            var kind = AuraMarkdownMediaUrl.TryResolveEmbeddedMedia(url, out _)
                ? ShareDescriptionMediaKind.Embedded
                : AuraMarkdownMediaUrl.IsVideoExtension(AuraMarkdownMediaUrl.GetMediaExtension(url))
                    ? ShareDescriptionMediaKind.Video
                    : ShareDescriptionMediaKind.Image;
            result.Add(new ShareDescriptionMedia(kind, ShareDescriptionMediaPurpose.Carousel, url, match.Groups["alt"].Value, string.Empty, 1, result.Count, match.Value));
        }

        return result;
    }
}
