using Google.Protobuf.WellKnownTypes;

namespace LorraLia.Loader.Api
{
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sealed class ChannelMessage
    {
        public const int ChannelIdFieldNumber = 1;

        public const int MessageFieldNumber = 2;

        public string ChannelId { get; set; }

        public ChatMessage Message { get; set; }
    }

    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sealed class ChannelRequest
    {
        public const int ChannelIdFieldNumber = 1;

        public string ChannelId { get; set; }
    }

    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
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

        public bool IsPrivate { get; set; }

        public long ViewsCount { get; set; }

        public string Content { get; set; }

        public Timestamp UploadTimestamp { get; set; }

        public long Revision { get; set; }

        public ShareDataListingStatus ListingStatus { get; set; }

        public ShareDataPrivacyStatus PrivacyStatus { get; set; }

        public string ShareName { get; set; }

        public string Description { get; set; }

        public Google.Protobuf.Collections.RepeatedField<string> UserTags { get; } = new Google.Protobuf.Collections.RepeatedField<string>();

        public Google.Protobuf.Collections.RepeatedField<string> GameTags { get; } = new Google.Protobuf.Collections.RepeatedField<string>();

        public string PackConfigJson { get; set; }

        public Google.Protobuf.Collections.RepeatedField<string> SystemTags { get; } = new Google.Protobuf.Collections.RepeatedField<string>();
    }
}
