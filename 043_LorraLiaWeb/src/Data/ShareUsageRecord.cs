using System;

namespace LorraLia.Web.Data;

/// <summary>
/// Each instance records one use of a share revision, keyed by Id; nothing marks uniqueness of a use.
/// </summary>
public record ShareUsageRecord
{
    public Guid Id { get; set; }

    public string ShareId { get; set; }
    public long Revision { get; set; }

    /// <summary>
    /// Nullable, so uses by callers who are not signed in can be stored.
    /// </summary>
    public Guid? UserId { get; set; }
    public virtual ApplicationUser User { get; set; }
    
    public string UserIp { get; set; }
    public string ClientVersion { get; set; }

    public string DeviceId { get; set; }

    /// <summary>
    /// 1 when this use was a view (or a download), else 0.
    /// </summary>
    public int Views { get; set; }

    public int Downloads { get; set; }
    
    public DateTime CreatedAt { get; set; }
}
