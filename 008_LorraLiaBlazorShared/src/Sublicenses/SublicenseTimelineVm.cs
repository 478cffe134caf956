/*
 * Immutable records describe one sublicense timeline lane and the machines linked to it. Every
 * value is set once through init accessors, and the only computed value is the lane's IsDirty
 * flag. A lane carries display text, toggle permissions, original and effective mode and freeze
 * values, bar placement in percent, and nested lists of linked machines, lease indicators and
 * points. Each record has a hand-written Deconstruct whose out parameters follow property
 * declaration order, so positional deconstruction binds by position and not by name.
 */
using System;
using System.Collections.Generic;
using LorraLia.Loader.Api;
using LorraLia.Shared.Sharing;

namespace LorraLia.Blazor.Shared.Sublicenses
{
    /// <summary>
    /// Record equality compares every stored property, and the list properties compare by
    /// reference, so two lanes with equal list contents in different list instances are unequal.
    /// </summary>
    public sealed record SublicenseTimelineLaneVm
    {
        /// <summary>
        /// default! leaves the string null until an initializer assigns it; the suppression only
        /// silences the nullable warning.
        /// </summary>
        public string ActionKey { get; init; } = default!;

        public Guid? LicenseId { get; init; }

        public AuraShareId ShareId { get; init; }

        public string Title { get; init; } = default!;

        public SublicenseTimelineLaneState State { get; init; }

        public string StateTooltip { get; init; } = default!;

        public string StateText { get; init; } = default!;

        public string SessionsText { get; init; } = default!;

        public string TimingText { get; init; } = default!;

        public bool CanToggleMode { get; init; }

        /// <summary>
        /// Both modes are nullable and nothing here checks them against each other; IsDirtyMode is
        /// stored on its own rather than derived from comparing them.
        /// </summary>
        public SublicenseAllocationModeKind? OriginalAllocationMode { get; init; }

        public SublicenseAllocationModeKind? EffectiveAllocationMode { get; init; }

        public string ToggleModeTooltip { get; init; } = default!;

        public bool IsUserFrozen { get; init; }

        public bool OriginalIsUserFrozen { get; init; }

        public bool CanToggleFreeze { get; init; }

        public string ToggleFreezeTooltip { get; init; } = default!;

        /// <summary>
        /// An empty collection default means a lane built without this list exposes an empty list,
        /// not null; the same holds for LeaseIndicators and Points.
        /// </summary>
        public IReadOnlyList<SublicenseTimelineLinkedMachineVm> LinkedMachines { get; init; } = [];

        public bool IsHardwareBindingEnabled { get; init; }

        public IReadOnlyList<SublicenseTimelineLeaseIndicatorVm> LeaseIndicators { get; init; } = [];

        public bool IsDirtyMode { get; init; }

        public bool IsDirtyFreeze { get; init; }

        /// <summary>
        /// Nothing here clamps these percentages or ties them to the clipped flags, which are set
        /// independently.
        /// </summary>
        public double LeftPercent { get; init; }

        public double WidthPercent { get; init; }

        public bool IsClippedLeft { get; init; }

        public bool IsClippedRight { get; init; }

        public string BarLabel { get; init; } = default!;

        public string BarTooltip { get; init; } = default!;

        public IReadOnlyList<SublicenseTimelinePointVm> Points { get; init; } = [];

        /// <summary>
        /// True when either flag is set; for example, IsDirtyMode false and IsDirtyFreeze true
        /// gives true. It is computed on each read, so it is not among the Deconstruct outputs.
        /// </summary>
        public bool IsDirty => IsDirtyMode || IsDirtyFreeze;

        /// <summary>
        /// There are 29 outputs, one per stored property in declaration order. Adding or reordering
        /// a property means updating this signature, the body and every positional pattern that
        /// uses it.
        /// </summary>
        public void Deconstruct(
            out string ActionKey,
            out Guid? LicenseId,
            out AuraShareId ShareId,
            out string Title,
            out SublicenseTimelineLaneState State,
            out string StateTooltip,
            out string StateText,
            out string SessionsText,
            out string TimingText,
            out bool CanToggleMode,
            out SublicenseAllocationModeKind? OriginalAllocationMode,
            out SublicenseAllocationModeKind? EffectiveAllocationMode,
            out string ToggleModeTooltip,
            out bool IsUserFrozen,
            out bool OriginalIsUserFrozen,
            out bool CanToggleFreeze,
            out string ToggleFreezeTooltip,
            out IReadOnlyList<SublicenseTimelineLinkedMachineVm> LinkedMachines,
            out bool IsHardwareBindingEnabled,
            out IReadOnlyList<SublicenseTimelineLeaseIndicatorVm> LeaseIndicators,
            out bool IsDirtyMode,
            out bool IsDirtyFreeze,
            out double LeftPercent,
            out double WidthPercent,
            out bool IsClippedLeft,
            out bool IsClippedRight,
            out string BarLabel,
            out string BarTooltip,
            out IReadOnlyList<SublicenseTimelinePointVm> Points)
        {
            // The this qualifier is required because each out parameter shadows the property of
            // the same name; the lists are handed out as the same references.
            ActionKey = this.ActionKey;
            LicenseId = this.LicenseId;
            ShareId = this.ShareId;
            Title = this.Title;
            State = this.State;
            StateTooltip = this.StateTooltip;
            StateText = this.StateText;
            SessionsText = this.SessionsText;
            TimingText = this.TimingText;
            CanToggleMode = this.CanToggleMode;
            OriginalAllocationMode = this.OriginalAllocationMode;
            EffectiveAllocationMode = this.EffectiveAllocationMode;
            ToggleModeTooltip = this.ToggleModeTooltip;
            IsUserFrozen = this.IsUserFrozen;
            OriginalIsUserFrozen = this.OriginalIsUserFrozen;
            CanToggleFreeze = this.CanToggleFreeze;
            ToggleFreezeTooltip = this.ToggleFreezeTooltip;
            LinkedMachines = this.LinkedMachines;
            IsHardwareBindingEnabled = this.IsHardwareBindingEnabled;
            LeaseIndicators = this.LeaseIndicators;
            IsDirtyMode = this.IsDirtyMode;
            IsDirtyFreeze = this.IsDirtyFreeze;
            LeftPercent = this.LeftPercent;
            WidthPercent = this.WidthPercent;
            IsClippedLeft = this.IsClippedLeft;
            IsClippedRight = this.IsClippedRight;
            BarLabel = this.BarLabel;
            BarTooltip = this.BarTooltip;
            Points = this.Points;
        }
    }

    /// <summary>
    /// One entry per machine shown under a lane, identified by SlotId and carrying its own
    /// ActionKey and tooltips.
    /// </summary>
    public sealed record SublicenseTimelineLinkedMachineVm
    {
        public string ActionKey { get; init; } = default!;

        /// <summary>The id of the <see cref="HardwareBindingSlot"/> this entry refers to.</summary>
        public Guid SlotId { get; init; }

        /// <summary>The friendly name of the bound machine.</summary>
        public string Name { get; init; } = default!;

        /// <summary>
        /// IsActive and CanUnlink are independent flags; no rule here links one to the other.
        /// </summary>
        public bool IsActive { get; init; }

        public bool CanUnlink { get; init; }

        public string Tooltip { get; init; } = default!;

        public string UnlinkTooltip { get; init; } = default!;

        /// <summary>
        /// The seven outputs follow declaration order, so positional patterns must list them in
        /// this order.
        /// </summary>
        public void Deconstruct(
            out string ActionKey,
            out Guid SlotId,
            out string Name,
            out bool IsActive,
            out bool CanUnlink,
            out string Tooltip,
            out string UnlinkTooltip)
        {
            ActionKey = this.ActionKey;
            SlotId = this.SlotId;
            Name = this.Name;
            IsActive = this.IsActive;
            CanUnlink = this.CanUnlink;
            Tooltip = this.Tooltip;
            UnlinkTooltip = this.UnlinkTooltip;
        }
    }
}
