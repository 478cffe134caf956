/*
 * Serializable record pairing a user name with a content string; unlike the other requests,
 * neither property is required.
 */
namespace LorraLia.Loader.Shared.Api;

using System;
using JetBrains.Annotations;

[PublicAPI]
[Serializable]
public sealed record UserContentMessage
{
    public string UserName { get; set; }

    public string Content { get; set; }
}
