/*
 * Wraps one optional string identifier in a record with value equality.
 */
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api;

[PublicAPI]
public sealed record ItemId
{
    public string? Id { get; set; }
}
