/*
 * Immutable snapshot that pairs a service message with a list of shares, plus a shared empty
 * default.
 */
using System.Collections.Generic;

namespace LorraLia.Blazor.Shared.Sublicenses;

public sealed record SublicenseTimelineSnapshot(
    string ServiceMessage,
    IReadOnlyList<SublicenseTimelineShareSource> Shares)
{
    /// <summary>
    /// Static, so each use returns the same instance, with the loader-disconnected message and an
    /// empty share list.
    /// </summary>
    public static readonly SublicenseTimelineSnapshot Empty = new(
        Blazor.Shared.Sublicenses.SublicenseMessages.LoaderDisconnected,
        []);
}
