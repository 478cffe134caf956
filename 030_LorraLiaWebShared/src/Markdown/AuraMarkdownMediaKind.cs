/*
 * Kinds of media a Markdown element can resolve to; None is default zero.
 */
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using HtmlAgilityPack;
using Microsoft.AspNetCore.Http;

namespace LorraLia.Web.Shared.Markdown;

public enum AuraMarkdownMediaKind
{
    None,
    ExternalImage,
    NativeVideo,
    Embedded,
    Link,
    Mermaid
}
