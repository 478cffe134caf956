/*
 * Entity Framework entity describing a client usage session. Data annotations make UserId, UserIp
 * and ClientVersion required and limit string lengths, such as 10240 characters for
 * EnvironmentInfo and 100 for the others. Both timestamps map to datetime2 columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LorraLia.Web.Data
{
    public sealed record UsageRecord
    {
        [Required]
        public Guid UserId { get; set; }

        public ApplicationUser User { get; set; }
        
        [MaxLength(10240)]
        public string EnvironmentInfo { get; set; }

        [Required, MaxLength(100)]
        public string UserIp { get; set; }

        [Required, MaxLength(100)]
        public string ClientVersion { get; set; }

        /// <summary>
        /// On SQL Server, datetime2 holds a wider date range and finer precision than datetime.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime StartTimestamp { get; set; }

        public Guid ClientInstanceId { get; set; }
        
        [Column(TypeName = "datetime2")]
        public DateTime LastUpdateTimestamp { get; set; }

        [MaxLength(100)]
        public string MachineName { get; set; }

        public TimeSpan SessionDuration { get; set; }

        [MaxLength(100)]
        public string License { get; set; }
    }
}
