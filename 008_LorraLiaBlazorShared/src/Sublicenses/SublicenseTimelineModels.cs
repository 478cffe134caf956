/*
 * Immutable records that carry sublicense timeline data: a per-license change, a per-share view
 * model holding lanes, runtime leases, a time range and pending-change counts, and a runtime lease
 * entry.
 */
using LorraLia.Loader.Api;
using LorraLia.Shared.Sharing;

namespace LorraLia.Blazor.Shared.Sublicenses;

/// <summary>
/// AllocationMode and IsUserFrozen are nullable, so a change can leave either value unset.
/// </summary>
public sealed record SublicenseTimelineLicenseChange(
    Guid LicenseId,
    SublicenseAllocationModeKind? AllocationMode,
    bool? IsUserFrozen);

/// <summary>
/// RangeStart and RangeEnd bound the displayed interval.
/// </summary>
public sealed record SublicenseTimelineShareVm(
    string ActionKey,
    AuraShareId ShareId,
    string DisplayName,
    bool ShowShareId,
    bool IsHardwareBindingEnabled,
    SublicenseTimelineShareState GroupState,
    string GroupTooltip,
    string SummaryText,
    string UsageText,
    IReadOnlyList<SublicenseTimelineRuntimeLeaseVm> RuntimeLeases,
    IReadOnlyList<SublicenseTimelineLaneVm> Lanes,
    DateTimeOffset RangeStart,
    DateTimeOffset RangeEnd,
    double NowPercent,
    int PendingChangesCount,
    string PendingSummary);

public sealed record SublicenseTimelineRuntimeLeaseVm(
    string LeaseId,
    SublicenseLeaseGrantStatus Status,
    string Label,
    string Tooltip);
