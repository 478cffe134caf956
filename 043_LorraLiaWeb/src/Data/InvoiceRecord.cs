using System.ComponentModel.DataAnnotations.Schema;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Web.Data;

/// <summary>
/// Payment invoice that records the licence type and duration bought; Status starts as None.
/// </summary>
public record InvoiceRecord
{
    // Primary key
    public Guid Id { get; set; }

    // Payment Information
    public string PaymentId { get; set; }

    public DateTimeOffset CreatedAt { get; set; }
    
    public string? PaymentProcessor { get; set; }
    
    public string? Description { get; set; }
    
    public string? PaymentUrl { get; set; }
    
    public InvoiceStatus Status { get; set; } = InvoiceStatus.None;

    public EyeLicenseType LicenseType { get; set; }
    
    public TimeSpan LicenseDuration { get; set; }
    
    /// <summary>
    /// Nullable, so an invoice can exist without a linked user even though User is declared
    /// non-nullable.
    /// </summary>
    public Guid? UserId { get; set; }
    
    public DateTimeOffset LastUpdateTimestamp { get; set; }
    

    // Navigation Property for User
    [ForeignKey("UserId")]
    public virtual ApplicationUser User { get; set; } = null!;

    /// <summary>
    /// Optional link to a licence; null while no licence is attached.
    /// </summary>
    [ForeignKey("LicenseId")]
    public Guid? LicenseId { get; set; }
}
