using System;

namespace LorraLia.Web.Data.Services;

/// <summary>
/// Last contact of one device of a user, written by ApplicationDbContext.UpdateUsageRecordAsync.
/// </summary>
public sealed record UpdateUsageRecordArgs
{
    public Guid UserId { get; set; }

    public string DeviceId { get; set; }

    public DateTime LastUpdateTimestamp { get; set; }

    public string IpAddress { get; set; }
}
