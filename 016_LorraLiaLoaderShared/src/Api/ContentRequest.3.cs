using System;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Record equality and the text output both include Content in full.
/// </summary>
public sealed record ContentRequest : IEquatable<ContentRequest>
{
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }

    public override string ToString()
    {
        // Content is printed without truncation.
        return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(Content)}: {Content}";
    }
}
