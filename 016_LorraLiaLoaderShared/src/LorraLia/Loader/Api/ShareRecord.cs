/*
 * Declares the protobuf field numbers, 1 through 16, that tag each field of a share record when it
 * is encoded, from its id to its system tags.
 */
using System;

namespace LorraLia.Loader.Api
{
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class ShareRecord : global::Google.Protobuf.IMessage<ShareRecord>, global::Google.Protobuf.IMessage, IEquatable<ShareRecord>, global::Google.Protobuf.IDeepCloneable<ShareRecord>, global::Google.Protobuf.IBufferMessage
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

        /// <summary>
        /// Sixteen is the first number needing a two-byte key: the key is the number shifted left
        /// three bits plus a wire type, so 16 gives at least 128.
        /// </summary>
        public const int SystemTagsFieldNumber = 16;
    }
}
