/*
 * Describes one sublicensed share: its start time, duration, optional session cap and feature
 * names.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Shared.Sharing;

public sealed record SublicensedShareProperties
{
    public AuraShareId ShareId { get; set; }

    public DateTimeOffset StartTime { get; set; }

    public TimeSpan Duration { get; set; }

    /// <summary>
    /// Null leaves the session cap unset.
    /// </summary>
    public int? MaximumSessions { get; set; }

    public IReadOnlyCollection<string> ProductFeatures { get; set; } = [];
}
