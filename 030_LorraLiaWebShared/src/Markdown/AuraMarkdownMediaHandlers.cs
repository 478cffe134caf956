/*
 * Dispatches a media request through an ordered list of handlers, and the first usable answer
 * wins. It also holds the URL check that the handlers call before they accept a URL.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Web.Shared.Markdown;

public static class AuraMarkdownMediaHandlers
{
    /// <summary>
    /// A new array is built on every access. Order matters here: embedded first, then native video,
    /// then the image handler, which takes any URL that passes the check.
    /// </summary>
    public static IReadOnlyList<IAuraMarkdownMediaHandler> Defaults => new IAuraMarkdownMediaHandler[]
    {
        new AuraMarkdownEmbeddedMediaHandler(),
        new AuraMarkdownNativeVideoMediaHandler(),
        new AuraMarkdownImageMediaHandler()
    };

    public static bool TryHandle(AuraMarkdownMediaRequest request, out AuraMarkdownMediaResult result)
    {
        return TryHandle(request, Defaults, out result);
    }

    public static bool TryHandle(
        AuraMarkdownMediaRequest request,
        IEnumerable<IAuraMarkdownMediaHandler> handlers,
        out AuraMarkdownMediaResult result)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        if (handlers == null)
        {
            throw new ArgumentNullException(nameof(handlers));
        }

        foreach (var handler in handlers)
        {
            // A handler that returns true but gives kind None or a blank URL does not count, and
            // the next handler is tried.
            if (handler.TryHandle(request, out result) &&
                result.Kind != AuraMarkdownMediaKind.None &&
                !string.IsNullOrWhiteSpace(result.Url))
            {
                return true;
            }
        }

        // When no handler matches, the out value is reset to Empty so the caller never sees a
        // rejected handler's partial result.
        result = AuraMarkdownMediaResult.Empty;
        return false;
    }

    public static bool IsSafeHttpOrRelativeUrl(string value)
    {
        if (string.IsNullOrWhiteSpace(value) || IsUnsafeSchemeUrl(value))
        {
            return false;
        }

        return Uri.TryCreate(value, UriKind.Absolute, out var uri)
            ? uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps
            : Uri.TryCreate(value, UriKind.Relative, out _);
    }

    private static bool IsUnsafeSchemeUrl(string value)
    {
        // A missing colon or a colon at index 0 means there is no scheme to test. The scheme match
        // ignores case, so "JavaScript:" is caught as well.
        var colonIndex = value.IndexOf(':');
        if (colonIndex <= 0)
        {
            return false;
        }

        var scheme = value[..colonIndex];
        return scheme.Equals("javascript", StringComparison.OrdinalIgnoreCase) ||
               scheme.Equals("vbscript", StringComparison.OrdinalIgnoreCase) ||
               scheme.Equals("data", StringComparison.OrdinalIgnoreCase) ||
               scheme.Equals("file", StringComparison.OrdinalIgnoreCase) ||
               scheme.Equals("gopher", StringComparison.OrdinalIgnoreCase);
    }
}
