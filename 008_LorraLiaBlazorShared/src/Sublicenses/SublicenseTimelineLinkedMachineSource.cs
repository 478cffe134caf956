/*
 * Describes one machine linked to a timeline lane as an immutable record of key, slot id, name,
 * flags and tooltips, with a Deconstruct returning all seven values in declaration order.
 */
using System;

namespace LorraLia.Blazor.Shared.Sublicenses;

public sealed record SublicenseTimelineLinkedMachineSource
{
    public string ActionKey { get; init; } = null!;
    public Guid SlotId { get; init; }
    public string Name { get; init; } = null!;
    public bool IsActive { get; init; }
    /// <summary>
    /// CanUnlink and UnlinkTooltip are set independently; nothing here clears the tooltip when
    /// unlinking is off.
    /// </summary>
    public bool CanUnlink { get; init; }
    public string Tooltip { get; init; } = null!;
    public string UnlinkTooltip { get; init; } = null!;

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
