using System;

namespace LorraLia.Web.Data;

/// <summary>
/// Each instance records one use of a share revision; nothing here marks a key or uniqueness.
/// </summary>
public record ShareUsageRecord
{
    public string ShareId { get; set; }
    public long Revision { get; set; }

    /// <summary>
    /// Nullable, so uses by callers who are not signed in can be stored.
    /// </summary>
    public Guid? UserId { get; set; }
    public virtual ApplicationUser User { get; set; }
    
    public string UserIp { get; set; }
    public string ClientVersion { get; set; }
    
    public DateTime Timestamp { get; set; }
}
