/*
 * Serializable record that sends a content string along with the sender's username and client
 * version.
 */
namespace LorraLia.Loader.Shared.Api;

using System;
using JetBrains.Annotations;

[PublicAPI]
[Serializable]
public sealed record ContentRequest
{
    public required string Username { get; set; }

    public required string ClientVersion { get; set; }
    
    public required string Content { get; set; }
}
