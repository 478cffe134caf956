/*
 * Gathers a sublicense's dates, session counts, allocation-mode, hardware-reset and freeze
 * counters, freeze flags and per-slot summaries into one mutable record.
 */
using System;
using System.Collections.Generic;
using LorraLia.Loader.Api;

namespace LorraLia.Shared.Sharing;

public sealed record AuthenticationTokenSublicenseSummary
{
    public Guid LicenseId { get; set; }

    public AuraShareId ShareId { get; set; }

    /// <summary>
    /// Both dates are nullable, so a summary may carry no issue date or no expiry date.
    /// </summary>
    public DateTimeOffset? IssueDate { get; set; }

    public DateTimeOffset? ExpiryDate { get; set; }

    public int MaximumSessions { get; set; }

    public int ShareActiveSessions { get; set; }

    public int ShareTotalSessions { get; set; }

    public SublicenseAllocationModeKind AllocationMode { get; set; }

    public int AllocationModeSwitchUsed { get; set; }

    public int AllocationModeSwitchLimit { get; set; }

    public int HardwareResetUsed { get; set; }

    public int HardwareResetLimit { get; set; }

    public bool HardwareBindingEnabled { get; set; }

    public bool IsUserFrozen { get; set; }

    public int UserFreezeUsed { get; set; }

    public int UserFreezeLimit { get; set; }

    public bool IsAdminFrozen { get; set; }

    /// <summary>
    /// Defaults to an empty list; record equality compares this list by reference, not by its
    /// contents.
    /// </summary>
    public IReadOnlyList<AuthenticationTokenSublicenseSlotSummary> Slots { get; set; } = [];
}
