/*
 * Marks that one recipient read a broadcast message at ReadAt, and the context keys it on both
 * foreign keys together.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace LorraLia.Web.Data;

public record BroadcastMessageReceiptRecord
{
    [ForeignKey(nameof(Message))]
    public long MessageId { get; set; }
     
    public virtual BroadcastMessageRecord? Message { get; set; }
    
    [ForeignKey(nameof(Recipient))]
    public Guid RecipientId { get; set; }

    public virtual ApplicationUser? Recipient { get; set; }
    
    public DateTime ReadAt { get; set; }
}
