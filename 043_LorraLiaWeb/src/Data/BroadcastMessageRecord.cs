/*
 * Broadcast message from a sender with a nullable recipient id, a send time and a time to live,
 * plus the read receipts collected for it.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace LorraLia.Web.Data;

public record BroadcastMessageRecord
{
    public long Id { get; set; }

    [ForeignKey(nameof(Sender))]
    public Guid SenderUserId { get; set; }

    public virtual ApplicationUser? Sender { get; set; }
    
    [ForeignKey(nameof(Recipient))]
    public Guid? RecipientUserId { get; set; }

    public virtual ApplicationUser? Recipient { get; set; }

    public string Message { get; set; } = string.Empty;

    public DateTime SentAt { get; set; }

    public TimeSpan TimeToLive { get; set; }
    
    public virtual List<BroadcastMessageReceiptRecord> Receipts { get; set; }
}
