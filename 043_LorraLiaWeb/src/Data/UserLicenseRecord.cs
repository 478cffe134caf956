/*
 * Entity Framework entity for a license, with an identity-generated Guid key and an optional user
 * and invoice. Duration and the optional ShareId use custom JSON converters. The expiry date and
 * the active check are both worked out from IssueDate plus Duration.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LorraLia.Loader.Shared.Api;
using LorraLia.Shared.Sharing;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TordaLor.Scaffolding;

namespace LorraLia.Web.Data
{
    public record UserLicenseRecord
    {
        [Key] [DatabaseGenerated(DatabaseGeneratedOption.Identity)] public Guid Id { get; set; }

        public Guid? UserId { get; set; }

        public Guid? InvoiceId { get; set; }

        public virtual ApplicationUser User { get; set; }

        public EyeLicenseType LicenseType { get; set; }

        /// <summary>
        /// The converter receives the name of AuraShareId.SafeCreate for building share ids.
        /// </summary>
        [JsonConverter(typeof(CustomJsonConverter<AuraShareId>), nameof(AuraShareId.SafeCreate))]
        public AuraShareId? ShareId { get; set; }

        public DateTimeOffset? IssueDate { get; set; }
        
        public DateTimeOffset? CreatedAt { get; set; }

        [JsonConverter(typeof(CustomJsonConverter<TimeSpan>), nameof(TimeSpan.Parse))]
        public TimeSpan Duration { get; set; }

        [MaxLength(1024)]
        public string Origin { get; set; }
        
        [MaxLength(1024)]
        public string Comment { get; set; }

        /// <summary>
        /// Null when IssueDate is null.
        /// </summary>
        public DateTimeOffset? ExpiryDate => IssueDate?.Add(Duration);
        
        public bool IsActive(DateTimeOffset now)
        {
            // A license with no IssueDate always counts as active. Otherwise it is active up to
            // and including the expiry: issued at T with a Duration of 30 days, it is active at
            // T+30d and inactive one tick later.
            return IssueDate == null || now <= IssueDate?.Add(Duration);
        }
    }
}
