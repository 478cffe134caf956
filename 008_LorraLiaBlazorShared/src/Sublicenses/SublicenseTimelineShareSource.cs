/*
 * Immutable per-share record that groups the share's id, display strings, flags and two read-only
 * lists, one of leases and one of lanes.
 */
using System.Collections.Generic;
using LorraLia.Shared.Sharing;

namespace LorraLia.Blazor.Shared.Sublicenses;

/// <summary>
/// Record equality compares the two lists by reference, so lists with equal contents in separate
/// instances still make the records unequal.
/// </summary>
public sealed record SublicenseTimelineShareSource(
    string ActionKey,
    AuraShareId ShareId,
    string DisplayName,
    bool ShowShareId,
    bool IsHardwareBindingEnabled,
    string SummaryText,
    string UsageText,
    IReadOnlyList<SublicenseTimelineRuntimeLeaseSource> RuntimeLeases,
    IReadOnlyList<SublicenseTimelineLaneSource> Lanes);
