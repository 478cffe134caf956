namespace LorraLia.Loader.Api
{
    /// <summary>
    /// Shows ToString() unquoted in the debugger; relies on ToString being defined for this type,
    /// otherwise the debugger shows the type name.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed partial class ChannelMessage
    {
        /// <summary>Field number for the "channel_id" field.</summary>
        public const int ChannelIdFieldNumber = 1;

        /// <summary>Field number for the "message" field.</summary>
        public const int MessageFieldNumber = 2;
    }

    /// <summary>
    /// Channel number 1 matches ChannelMessage's channel_id, so both messages name the same channel
    /// with the same field number.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed partial class ChannelIdRequest
    {
        /// <summary>Field number for the "channel_id" field.</summary>
        public const int ChannelIdFieldNumber = 1;
    }

    /// <summary>
    /// Wire numbers run 1 through 17 with no gaps; a new field needs the next unused number, and an
    /// existing number must never be changed or reused, or older peers will misread the record.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed partial class ShareRecord
    {
        /// <summary>Field number for the "share_id" field.</summary>
        public const int ShareIdFieldNumber = 1;

        /// <summary>Field number for the "user_name" field.</summary>
        public const int UserNameFieldNumber = 2;

        /// <summary>Field number for the "client_version" field.</summary>
        public const int ClientVersionFieldNumber = 3;

        /// <summary>Field number for the "is_private" field.</summary>
        public const int IsPrivateFieldNumber = 4;

        /// <summary>Field number for the "views_count" field.</summary>
        public const int ViewsCountFieldNumber = 5;

        /// <summary>Field number for the "content" field.</summary>
        public const int ContentFieldNumber = 6;

        /// <summary>Field number for the "upload_timestamp" field.</summary>
        public const int UploadTimestampFieldNumber = 7;

        /// <summary>Field number for the "revision" field.</summary>
        public const int RevisionFieldNumber = 8;

        /// <summary>Field number for the "listing_status" field.</summary>
        public const int ListingStatusFieldNumber = 9;

        /// <summary>Field number for the "privacy_status" field.</summary>
        public const int PrivacyStatusFieldNumber = 10;

        /// <summary>Field number for the "share_name" field.</summary>
        public const int ShareNameFieldNumber = 11;

        /// <summary>Field number for the "description" field.</summary>
        public const int DescriptionFieldNumber = 12;

        /// <summary>Field number for the "user_tags" field.</summary>
        public const int UserTagsFieldNumber = 13;

        /// <summary>Field number for the "game_tags" field.</summary>
        public const int GameTagsFieldNumber = 14;

        /// <summary>Field number for the "pack_config_json" field.</summary>
        public const int PackConfigJsonFieldNumber = 15;

        /// <summary>Field number for the "system_tags" field.</summary>
        public const int SystemTagsFieldNumber = 16;

        /// <summary>Field number for the "packed_content" field.</summary>
        public const int PackedContentFieldNumber = 17;
    }
}
