/*
 * What a handler produced: the media kind, the URL and a factory that builds the HTML node later
 * inside the caller's HtmlDocument.
 */
using System;
using HtmlAgilityPack;

namespace LorraLia.Web.Shared.Markdown;

public sealed record AuraMarkdownMediaResult(
    AuraMarkdownMediaKind Kind,
    string Url,
    Func<HtmlDocument, HtmlNode> CreateNode)
{
    /// <summary>
    /// Kind None with an empty URL is exactly what the dispatcher rejects. Its factory yields an
    /// empty text node.
    /// </summary>
    public static readonly AuraMarkdownMediaResult Empty = new(
        AuraMarkdownMediaKind.None,
        string.Empty,
        static document => document.CreateTextNode(string.Empty));
}
