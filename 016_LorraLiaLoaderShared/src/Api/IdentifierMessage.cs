/*
 * Serializable record that wraps a single string identifier.
 */
namespace LorraLia.Loader.Shared.Api;

using System;
using JetBrains.Annotations;

[PublicAPI]
[Serializable]
public sealed record IdentifierMessage
{
    public required string Id { get; set; }
}
