/*
 * Describes one share as a flat record: identity, owner, client version, visibility, view count,
 * content, upload time, revision, two status values, name, description, three tag lists and a JSON
 * config string. Each property has a matching field tag constant, numbered 1 to 16 without gaps.
 */
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;

namespace LorraLia.Loader.Api
{
    public sealed class ShareDetails
    {
        public const int ShareIdFieldNumber = 1;

        public const int UserNameFieldNumber = 2;

        public const int ClientVersionFieldNumber = 3;

        public const int IsPrivateFieldNumber = 4;

        public const int ViewsCountFieldNumber = 5;

        public const int ContentFieldNumber = 6;

        public const int UploadTimestampFieldNumber = 7;

        public const int RevisionFieldNumber = 8;

        public const int ListingStatusFieldNumber = 9;

        public const int PrivacyStatusFieldNumber = 10;

        public const int ShareNameFieldNumber = 11;

        public const int DescriptionFieldNumber = 12;

        public const int UserTagsFieldNumber = 13;

        public const int GameTagsFieldNumber = 14;

        public const int PackConfigJsonFieldNumber = 15;

        public const int SystemTagsFieldNumber = 16;

        public string ShareId { get; set; }

        public string UserName { get; set; }

        public string ClientVersion { get; set; }

        /// <summary>
        /// Nothing here keeps this flag in step with PrivacyStatus; each is set on its own.
        /// </summary>
        public bool IsPrivate { get; set; }

        public long ViewsCount { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// A protobuf Timestamp holds UTC seconds and nanoseconds since the Unix epoch; this stays
        /// null until assigned.
        /// </summary>
        public Timestamp UploadTimestamp { get; set; }

        public long Revision { get; set; }

        public ShareDataListingStatus ListingStatus { get; set; }

        public ShareDataPrivacyStatus PrivacyStatus { get; set; }

        public string ShareName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The tag lists are get-only and created with the object, so they start empty and are
        /// never null; callers add items rather than assign.
        /// </summary>
        public RepeatedField<string> UserTags { get; } = new RepeatedField<string>();

        public RepeatedField<string> GameTags { get; } = new RepeatedField<string>();

        public string PackConfigJson { get; set; }

        public RepeatedField<string> SystemTags { get; } = new RepeatedField<string>();
    }
}
