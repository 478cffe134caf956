/*
 * Holds one sublicense timeline lane as an immutable record: its init-only properties carry ids,
 * states, times, display texts, toggle flags and lists of linked machines and lease indicators. A
 * hand-written Deconstruct exposes them positionally, and the code computes nothing, so whoever
 * builds the record must supply every value.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Blazor.Shared.Sublicenses;

public sealed record SublicenseTimelineLaneSource
{
    /// <summary>
    /// The null! initializer only silences nullable warnings; an object initializer that skips this
    /// or any other string or list set the same way leaves it null at runtime.
    /// </summary>
    public string ActionKey { get; init; } = null!;
    /// <summary>
    /// Unlike ShareId this is nullable, so readers must handle a lane without a license id.
    /// </summary>
    public Guid? LicenseId { get; init; }
    public LorraLia.Shared.Sharing.AuraShareId ShareId { get; init; }
    public string BaseDisplayName { get; init; } = null!;
    public SublicenseTimelineLaneState State { get; init; }
    public SublicenseTimelineLaneState UnfrozenState { get; init; }
    /// <summary>
    /// Start, end and raw end times are each independently nullable, and nothing here ties them to
    /// IsOpenEnded or keeps start before end.
    /// </summary>
    public DateTimeOffset? StartTime { get; init; }
    public DateTimeOffset? EndTime { get; init; }
    public DateTimeOffset? RawEndTime { get; init; }
    public bool IsOpenEnded { get; init; }
    public string StateTooltip { get; init; } = null!;
    public string StateText { get; init; } = null!;
    public string SessionsText { get; init; } = null!;
    public string TimingText { get; init; } = null!;
    public bool CanToggleMode { get; init; }
    public Loader.Api.SublicenseAllocationModeKind? OriginalAllocationMode { get; init; }
    public string ToggleModeTooltip { get; init; } = null!;
    public bool CanToggleFreeze { get; init; }
    public bool OriginalIsUserFrozen { get; init; }
    public string ToggleFreezeTooltip { get; init; } = null!;
    /// <summary>
    /// Record equality compares this list and LeaseIndicators through the list objects' own Equals,
    /// not item by item, so equal contents in different list instances can compare unequal.
    /// </summary>
    public IReadOnlyList<SublicenseTimelineLinkedMachineSource> LinkedMachines { get; init; } = null!;
    public bool IsHardwareBindingEnabled { get; init; }
    public IReadOnlyList<SublicenseTimelineLeaseIndicatorSource> LeaseIndicators { get; init; } = null!;

    /// <summary>
    /// The 23 out parameters follow property order; positional patterns depend on it, and a
    /// property left out here is simply not deconstructed.
    /// </summary>
    public void Deconstruct(
        out string ActionKey,
        out Guid? LicenseId,
        out LorraLia.Shared.Sharing.AuraShareId ShareId,
        out string BaseDisplayName,
        out SublicenseTimelineLaneState State,
        out SublicenseTimelineLaneState UnfrozenState,
        out DateTimeOffset? StartTime,
        out DateTimeOffset? EndTime,
        out DateTimeOffset? RawEndTime,
        out bool IsOpenEnded,
        out string StateTooltip,
        out string StateText,
        out string SessionsText,
        out string TimingText,
        out bool CanToggleMode,
        out Loader.Api.SublicenseAllocationModeKind? OriginalAllocationMode,
        out string ToggleModeTooltip,
        out bool CanToggleFreeze,
        out bool OriginalIsUserFrozen,
        out string ToggleFreezeTooltip,
        out IReadOnlyList<SublicenseTimelineLinkedMachineSource> LinkedMachines,
        out bool IsHardwareBindingEnabled,
        out IReadOnlyList<SublicenseTimelineLeaseIndicatorSource> LeaseIndicators)
    {
        ActionKey = this.ActionKey;
        LicenseId = this.LicenseId;
        ShareId = this.ShareId;
        BaseDisplayName = this.BaseDisplayName;
        State = this.State;
        UnfrozenState = this.UnfrozenState;
        StartTime = this.StartTime;
        EndTime = this.EndTime;
        RawEndTime = this.RawEndTime;
        IsOpenEnded = this.IsOpenEnded;
        StateTooltip = this.StateTooltip;
        StateText = this.StateText;
        SessionsText = this.SessionsText;
        TimingText = this.TimingText;
        CanToggleMode = this.CanToggleMode;
        OriginalAllocationMode = this.OriginalAllocationMode;
        ToggleModeTooltip = this.ToggleModeTooltip;
        CanToggleFreeze = this.CanToggleFreeze;
        OriginalIsUserFrozen = this.OriginalIsUserFrozen;
        ToggleFreezeTooltip = this.ToggleFreezeTooltip;
        LinkedMachines = this.LinkedMachines;
        IsHardwareBindingEnabled = this.IsHardwareBindingEnabled;
        LeaseIndicators = this.LeaseIndicators;
    }
}
