using System;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// What a LorraLia licence grants. LicenseExtensions stores these under the property names as
/// licence attribute keys.
/// </summary>
public sealed record EyeLicense
{
    public EyeLicenseType EyeLicenseType { get; init; }

    public ProductType ProductType { get; init; }

    public int MaximumComputers { get; init; }

    public int ActiveSessions { get; init; }

    public int ActiveComputers { get; init; }

    public DateTimeOffset StartsAt { get; init; }
}
