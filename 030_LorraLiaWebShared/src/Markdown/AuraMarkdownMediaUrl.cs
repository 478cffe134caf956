/*
 * Holds URL helpers shared by the media handlers. One takes the extension of a URL's last path
 * part, two sort extensions into image or video formats, and one recognises YouTube links and
 * turns them into an embed description with a canonical embed URL.
 */
using System;
using System.Linq;
using LorraLia.Web.Shared;

namespace LorraLia.Web.Shared.Markdown;

public static class AuraMarkdownMediaUrl
{
    public static string GetMediaExtension(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        var sliced = value.AsSpan();
        var lastSlash = sliced.LastIndexOf('/');
        if (lastSlash != -1)
        {
            sliced = sliced[(lastSlash + 1)..];
        }

        var lastDot = sliced.LastIndexOf('.');
        if (lastDot == -1 || lastDot == sliced.Length - 1)
        {
            return string.Empty;
        }

        return sliced[(lastDot + 1)..].ToString();
    }

    /// <summary>
    /// The comparison ignores case, and a null extension gives false through the "== true" test.
    /// </summary>
    public static bool IsImageExtension(string extension)
    {
        return extension?.Equals("png", StringComparison.OrdinalIgnoreCase) == true ||
               extension?.Equals("jpg", StringComparison.OrdinalIgnoreCase) == true ||
               extension?.Equals("jpeg", StringComparison.OrdinalIgnoreCase) == true ||
               extension?.Equals("gif", StringComparison.OrdinalIgnoreCase) == true ||
               extension?.Equals("webp", StringComparison.OrdinalIgnoreCase) == true;
    }

    /// <summary>
    /// The comparison ignores case, so "MP4" matches. A null extension gives false.
    /// </summary>
    public static bool IsVideoExtension(string extension)
    {
        return extension?.Equals("mp4", StringComparison.OrdinalIgnoreCase) == true ||
               extension?.Equals("webm", StringComparison.OrdinalIgnoreCase) == true ||
               extension?.Equals("ogv", StringComparison.OrdinalIgnoreCase) == true;
    }

    public static bool TryResolveEmbeddedMedia(string value, out AuraMarkdownEmbeddedMedia media)
    {
        media = AuraMarkdownEmbeddedMedia.Empty;
        if (string.IsNullOrWhiteSpace(value) || !Uri.TryCreate(value.Trim(), UriKind.Absolute, out var uri) ||
            (!uri.Host.Equals("youtu.be", StringComparison.OrdinalIgnoreCase) &&
             !uri.Host.EndsWith("youtube.com", StringComparison.OrdinalIgnoreCase) &&
             !uri.Host.EndsWith("youtube-nocookie.com", StringComparison.OrdinalIgnoreCase)))
        {
            return false;
        }

        string? videoId = null;
        var segments = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (uri.Host.Equals("youtu.be", StringComparison.OrdinalIgnoreCase))
        {
            videoId = segments.FirstOrDefault();
        }
        else if (segments.Length >= 2 && segments[0].Equals("embed", StringComparison.OrdinalIgnoreCase))
        {
            videoId = segments[1];
        }
        else
        {
            var query = uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in query)
            {
                var pieces = part.Split('=', 2);
                if (pieces.Length == 2 && pieces[0].Equals("v", StringComparison.OrdinalIgnoreCase))
                {
                    videoId = Uri.UnescapeDataString(pieces[1]);
                    break;
                }
            }
        }

        // The id must be non-blank and contain only letters, digits, '-' or '_'. This means the
        // interpolated embed URL gets nothing else, and ids such as "a/b" or "a b" are rejected.
        if (string.IsNullOrWhiteSpace(videoId) || !videoId.All(ch => char.IsLetterOrDigit(ch) || ch is '-' or '_'))
        {
            return false;
        }

        media = new AuraMarkdownEmbeddedMedia
        {
            ProviderKey = "youtube",
            ProviderDisplayName = "YouTube",
            MediaId = videoId,
            SourceUrl = value.Trim(),
            EmbedUrl = $"https://www.youtube.com/embed/{videoId}",
            DefaultLabel = "YouTube video",
        };
        return true;
    }
}
