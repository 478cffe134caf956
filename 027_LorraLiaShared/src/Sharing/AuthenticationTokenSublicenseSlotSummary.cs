/*
 * Describes one sublicense slot as a data-contract record: its id, current and last hardware ids,
 * lease state, usage and reset timestamps, and the last client version and machine name.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TordaLor.Modularity;

namespace LorraLia.Shared.Sharing;

[DataContract]
public sealed record AuthenticationTokenSublicenseSlotSummary
{
    [DataMember]
    public Guid SlotId { get; set; }

    [DataMember]
    public string HardwareId { get; set; }

    [DataMember]
    public string LastHardwareId { get; set; }

    [DataMember]
    public bool IsLeaseActive { get; set; }

    /// <summary>
    /// Nullable timestamps keep a missing value distinct from a default date.
    /// </summary>
    [DataMember]
    public DateTimeOffset? LastUsedAt { get; set; }

    [DataMember]
    public DateTimeOffset? LeaseExpiresAt { get; set; }

    [DataMember]
    public DateTimeOffset? LastHardwareIdResetAt { get; set; }

    [DataMember]
    public string LastClientVersion { get; set; }

    [DataMember]
    public string LastMachineName { get; set; }
}
