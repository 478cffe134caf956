using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Record equality compares AssemblyKeyByName by reference, not by its entries.
/// </summary>
public sealed record LicenseResponse
{
    public Version ServerVersion { get; set; }

    public string License { get; set; }

    public string Token { get; set; }

    /// <summary>
    /// Keyed by assembly name; null unless the sender sets it.
    /// </summary>
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
}
