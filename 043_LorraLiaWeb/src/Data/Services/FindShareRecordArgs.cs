/*
 * Carries the criteria for a share-record lookup: the share, the requester's user, IP and client
 * version, a revision and timestamp, and flags for header-only loading, recording a view or
 * download, and including locked records.
 */
using System;
using LorraLia.Shared.Sharing;
using JetBrains.Annotations;

namespace LorraLia.Web.Data.Services
{
    public sealed record FindShareRecordArgs
    {
        /// <summary>
        /// Share to search for
        /// </summary>
        public AuraShareId ShareId { get; set; }
        public Guid? UserId { get; set; }
        public string UserIp { get; set; }
        /// <summary>
        /// Client version (of requester)
        /// </summary>
        public Version ClientVersion { get; set; }
        public long? Revision { get; set; }
        public DateTime LastUpdateTimestamp { get; set; }
        public bool HeaderOnly { get; set; }
        public bool RecordView { get; set; }
        public bool RecordDownload { get; set; }
        public bool IncludeLocked { get; set; }
    }
}
