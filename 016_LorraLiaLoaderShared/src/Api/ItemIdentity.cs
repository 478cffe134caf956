using System;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

public sealed record ItemIdentity : IEquatable<ItemIdentity>
{
    /// <summary>
    /// Equality depends only on this value.
    /// </summary>
    public string Id { get; set; }

    public override string ToString()
    {
        return $"{nameof(Id)}: {Id}";
    }
}
