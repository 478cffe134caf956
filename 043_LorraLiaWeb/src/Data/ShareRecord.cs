using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LorraLia.Shared.Sharing;

namespace LorraLia.Web.Data;

/// <summary>
/// One shared aura pack: owner, listing state, pack config and the view and download counters
/// kept on the row.
/// </summary>
public record ShareRecord
{
    [Key]
    [MaxLength(1000)]
    public AuraShareId Id { get; set; }

    [ForeignKey(nameof(User))]
    public Guid? UserId { get; set; }

    public virtual ApplicationUser User { get; set; }

    public long Revision { get; set; }

    public string Summary { get; set; }

    public string PackConfigJson { get; set; }

    public string Extension { get; set; }

    public ShareRecordListingStatus ListingStatus { get; set; }

    public ShareRecordPrivacyStatus PrivacyStatus { get; set; }

    public int CurrentViewsCount { get; set; }

    public int Downloaded { get; set; }

    /// <summary>
    /// Null until the share has been processed.
    /// </summary>
    public DateTime? ProcessedAt { get; set; }
}
