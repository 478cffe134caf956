#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using proto = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using PbReflection = global::Google.Protobuf.Reflection;
namespace LorraLia.Loader.Api {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ShareData : proto::IMessage<ShareData>, proto::IMessage, global::System.IEquatable<ShareData>, proto::IDeepCloneable<ShareData>, proto::IBufferMessage {
    private static readonly proto::MessageParser<ShareData> _parser = new proto::MessageParser<ShareData>(() => new ShareData());
    private proto::UnknownFieldSet _unknownFields;
    private static readonly proto::FieldCodec<string> _repeated_userTags_codec
        = proto::FieldCodec.ForString(106);
    private readonly pbc::RepeatedField<string> userTags_ = new pbc::RepeatedField<string>();
    private static readonly proto::FieldCodec<string> _repeated_gameTags_codec
        = proto::FieldCodec.ForString(114);
    private readonly pbc::RepeatedField<string> gameTags_ = new pbc::RepeatedField<string>();
    private static readonly proto::FieldCodec<string> _repeated_systemTags_codec
        = proto::FieldCodec.ForString(130);
    private readonly pbc::RepeatedField<string> systemTags_ = new pbc::RepeatedField<string>();
    /// <summary>Field number for the "ShareId" field.</summary>
    public const int ShareIdFieldNumber = 1;
    /// <summary>Field number for the "UserName" field.</summary>
    public const int UserNameFieldNumber = 2;
    /// <summary>Field number for the "ClientVersion" field.</summary>
    public const int ClientVersionFieldNumber = 3;
    /// <summary>Field number for the "IsPrivate" field.</summary>
    public const int IsPrivateFieldNumber = 4;
    /// <summary>Field number for the "ViewsCount" field.</summary>
    public const int ViewsCountFieldNumber = 5;
    /// <summary>Field number for the "Content" field.</summary>
    public const int ContentFieldNumber = 6;
    /// <summary>Field number for the "UploadTimestamp" field.</summary>
    public const int UploadTimestampFieldNumber = 7;
    /// <summary>Field number for the "Revision" field.</summary>
    public const int RevisionFieldNumber = 8;
    /// <summary>Field number for the "ListingStatus" field.</summary>
    public const int ListingStatusFieldNumber = 9;
    /// <summary>Field number for the "PrivacyStatus" field.</summary>
    public const int PrivacyStatusFieldNumber = 10;
    /// <summary>Field number for the "ShareName" field.</summary>
    public const int ShareNameFieldNumber = 11;
    /// <summary>Field number for the "Description" field.</summary>
    public const int DescriptionFieldNumber = 12;
    /// <summary>Field number for the "UserTags" field.</summary>
    public const int UserTagsFieldNumber = 13;
    /// <summary>Field number for the "GameTags" field.</summary>
    public const int GameTagsFieldNumber = 14;
    /// <summary>Field number for the "PackConfigJson" field.</summary>
    public const int PackConfigJsonFieldNumber = 15;
    /// <summary>Field number for the "SystemTags" field.</summary>
    public const int SystemTagsFieldNumber = 16;
    /// <summary>Field number for the "PackedContent" field.</summary>
    public const int PackedContentFieldNumber = 17;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static proto::MessageParser<ShareData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static PbReflection::MessageDescriptor Descriptor {
      get { return global::LorraLia.Loader.Api.SharesServiceReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    PbReflection::MessageDescriptor proto::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ShareData Clone() {
      return new ShareData(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ShareId { get; set; } = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string UserName { get; set; } = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ClientVersion { get; set; } = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsPrivate { get; set; }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long ViewsCount { get; set; }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Content { get; set; } = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp UploadTimestamp { get; set; }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Revision { get; set; }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::LorraLia.Loader.Api.ShareDataListingStatus ListingStatus { get; set; }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::LorraLia.Loader.Api.ShareDataPrivacyStatus PrivacyStatus { get; set; }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ShareName { get; set; } = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description { get; set; } = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> UserTags { get { return userTags_; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> GameTags { get { return gameTags_; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string PackConfigJson { get; set; } = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> SystemTags { get { return systemTags_; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string PackedContent { get; set; } = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ShareData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ShareData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ShareId != other.ShareId) return false;
      if (UserName != other.UserName) return false;
      if (ClientVersion != other.ClientVersion) return false;
      if (IsPrivate != other.IsPrivate) return false;
      if (ViewsCount != other.ViewsCount) return false;
      if (Content != other.Content) return false;
      if (!object.Equals(UploadTimestamp, other.UploadTimestamp)) return false;
      if (Revision != other.Revision) return false;
      if (ListingStatus != other.ListingStatus) return false;
      if (PrivacyStatus != other.PrivacyStatus) return false;
      if (ShareName != other.ShareName) return false;
      if (Description != other.Description) return false;
      if(!userTags_.Equals(other.userTags_)) return false;
      if(!gameTags_.Equals(other.gameTags_)) return false;
      if (PackConfigJson != other.PackConfigJson) return false;
      if(!systemTags_.Equals(other.systemTags_)) return false;
      if (PackedContent != other.PackedContent) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ShareId.Length != 0) hash ^= ShareId.GetHashCode();
      if (UserName.Length != 0) hash ^= UserName.GetHashCode();
      if (ClientVersion.Length != 0) hash ^= ClientVersion.GetHashCode();
      if (IsPrivate != false) hash ^= IsPrivate.GetHashCode();
      if (ViewsCount != 0L) hash ^= ViewsCount.GetHashCode();
      if (Content.Length != 0) hash ^= Content.GetHashCode();
      if (UploadTimestamp != null) hash ^= UploadTimestamp.GetHashCode();
      if (Revision != 0L) hash ^= Revision.GetHashCode();
      if (ListingStatus != global::LorraLia.Loader.Api.ShareDataListingStatus.Unknown) hash ^= ListingStatus.GetHashCode();
      if (PrivacyStatus != global::LorraLia.Loader.Api.ShareDataPrivacyStatus.User) hash ^= PrivacyStatus.GetHashCode();
      if (ShareName.Length != 0) hash ^= ShareName.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      hash ^= userTags_.GetHashCode();
      hash ^= gameTags_.GetHashCode();
      if (PackConfigJson.Length != 0) hash ^= PackConfigJson.GetHashCode();
      hash ^= systemTags_.GetHashCode();
      if (PackedContent.Length != 0) hash ^= PackedContent.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return proto::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(proto::CodedOutputStream output) {
      #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (ShareId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ShareId);
      }
      if (UserName.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(UserName);
      }
      if (ClientVersion.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ClientVersion);
      }
      if (IsPrivate != false) {
        output.WriteRawTag(32);
        output.WriteBool(IsPrivate);
      }
      if (ViewsCount != 0L) {
        output.WriteRawTag(40);
        output.WriteInt64(ViewsCount);
      }
      if (Content.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(Content);
      }
      if (UploadTimestamp != null) {
        output.WriteRawTag(58);
        output.WriteMessage(UploadTimestamp);
      }
      if (Revision != 0L) {
        output.WriteRawTag(64);
        output.WriteInt64(Revision);
      }
      if (ListingStatus != global::LorraLia.Loader.Api.ShareDataListingStatus.Unknown) {
        output.WriteRawTag(72);
        output.WriteEnum((int) ListingStatus);
      }
      if (PrivacyStatus != global::LorraLia.Loader.Api.ShareDataPrivacyStatus.User) {
        output.WriteRawTag(80);
        output.WriteEnum((int) PrivacyStatus);
      }
      if (ShareName.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(ShareName);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(Description);
      }
      userTags_.WriteTo(output, _repeated_userTags_codec);
      gameTags_.WriteTo(output, _repeated_gameTags_codec);
      if (PackConfigJson.Length != 0) {
        output.WriteRawTag(122);
        output.WriteString(PackConfigJson);
      }
      systemTags_.WriteTo(output, _repeated_systemTags_codec);
      if (PackedContent.Length != 0) {
        output.WriteRawTag(138, 1);
        output.WriteString(PackedContent);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void proto::IBufferMessage.InternalWriteTo(ref proto::WriteContext output) {
      if (ShareId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ShareId);
      }
      if (UserName.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(UserName);
      }
      if (ClientVersion.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ClientVersion);
      }
      if (IsPrivate != false) {
        output.WriteRawTag(32);
        output.WriteBool(IsPrivate);
      }
      if (ViewsCount != 0L) {
        output.WriteRawTag(40);
        output.WriteInt64(ViewsCount);
      }
      if (Content.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(Content);
      }
      if (UploadTimestamp != null) {
        output.WriteRawTag(58);
        output.WriteMessage(UploadTimestamp);
      }
      if (Revision != 0L) {
        output.WriteRawTag(64);
        output.WriteInt64(Revision);
      }
      if (ListingStatus != global::LorraLia.Loader.Api.ShareDataListingStatus.Unknown) {
        output.WriteRawTag(72);
        output.WriteEnum((int) ListingStatus);
      }
      if (PrivacyStatus != global::LorraLia.Loader.Api.ShareDataPrivacyStatus.User) {
        output.WriteRawTag(80);
        output.WriteEnum((int) PrivacyStatus);
      }
      if (ShareName.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(ShareName);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(Description);
      }
      userTags_.WriteTo(ref output, _repeated_userTags_codec);
      gameTags_.WriteTo(ref output, _repeated_gameTags_codec);
      if (PackConfigJson.Length != 0) {
        output.WriteRawTag(122);
        output.WriteString(PackConfigJson);
      }
      systemTags_.WriteTo(ref output, _repeated_systemTags_codec);
      if (PackedContent.Length != 0) {
        output.WriteRawTag(138, 1);
        output.WriteString(PackedContent);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ShareId.Length != 0) {
        size += 1 + proto::CodedOutputStream.ComputeStringSize(ShareId);
      }
      if (UserName.Length != 0) {
        size += 1 + proto::CodedOutputStream.ComputeStringSize(UserName);
      }
      if (ClientVersion.Length != 0) {
        size += 1 + proto::CodedOutputStream.ComputeStringSize(ClientVersion);
      }
      if (IsPrivate != false) {
        size += 1 + 1;
      }
      if (ViewsCount != 0L) {
        size += 1 + proto::CodedOutputStream.ComputeInt64Size(ViewsCount);
      }
      if (Content.Length != 0) {
        size += 1 + proto::CodedOutputStream.ComputeStringSize(Content);
      }
      if (UploadTimestamp != null) {
        size += 1 + proto::CodedOutputStream.ComputeMessageSize(UploadTimestamp);
      }
      if (Revision != 0L) {
        size += 1 + proto::CodedOutputStream.ComputeInt64Size(Revision);
      }
      if (ListingStatus != global::LorraLia.Loader.Api.ShareDataListingStatus.Unknown) {
        size += 1 + proto::CodedOutputStream.ComputeEnumSize((int) ListingStatus);
      }
      if (PrivacyStatus != global::LorraLia.Loader.Api.ShareDataPrivacyStatus.User) {
        size += 1 + proto::CodedOutputStream.ComputeEnumSize((int) PrivacyStatus);
      }
      if (ShareName.Length != 0) {
        size += 1 + proto::CodedOutputStream.ComputeStringSize(ShareName);
      }
      if (Description.Length != 0) {
        size += 1 + proto::CodedOutputStream.ComputeStringSize(Description);
      }
      size += userTags_.CalculateSize(_repeated_userTags_codec);
      size += gameTags_.CalculateSize(_repeated_gameTags_codec);
      if (PackConfigJson.Length != 0) {
        size += 1 + proto::CodedOutputStream.ComputeStringSize(PackConfigJson);
      }
      size += systemTags_.CalculateSize(_repeated_systemTags_codec);
      if (PackedContent.Length != 0) {
        size += 2 + proto::CodedOutputStream.ComputeStringSize(PackedContent);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ShareData other) {
      if (other == null) {
        return;
      }
      if (other.ShareId.Length != 0) {
        ShareId = other.ShareId;
      }
      if (other.UserName.Length != 0) {
        UserName = other.UserName;
      }
      if (other.ClientVersion.Length != 0) {
        ClientVersion = other.ClientVersion;
      }
      if (other.IsPrivate != false) {
        IsPrivate = other.IsPrivate;
      }
      if (other.ViewsCount != 0L) {
        ViewsCount = other.ViewsCount;
      }
      if (other.Content.Length != 0) {
        Content = other.Content;
      }
      if (other.UploadTimestamp != null) {
        if (UploadTimestamp == null) {
          UploadTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        UploadTimestamp.MergeFrom(other.UploadTimestamp);
      }
      if (other.Revision != 0L) {
        Revision = other.Revision;
      }
      if (other.ListingStatus != global::LorraLia.Loader.Api.ShareDataListingStatus.Unknown) {
        ListingStatus = other.ListingStatus;
      }
      if (other.PrivacyStatus != global::LorraLia.Loader.Api.ShareDataPrivacyStatus.User) {
        PrivacyStatus = other.PrivacyStatus;
      }
      if (other.ShareName.Length != 0) {
        ShareName = other.ShareName;
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      userTags_.Add(other.userTags_);
      gameTags_.Add(other.gameTags_);
      if (other.PackConfigJson.Length != 0) {
        PackConfigJson = other.PackConfigJson;
      }
      systemTags_.Add(other.systemTags_);
      if (other.PackedContent.Length != 0) {
        PackedContent = other.PackedContent;
      }
      _unknownFields = proto::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(proto::CodedInputStream input) {
      #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = proto::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            ShareId = input.ReadString();
            break;
          }
          case 18: {
            UserName = input.ReadString();
            break;
          }
          case 26: {
            ClientVersion = input.ReadString();
            break;
          }
          case 32: {
            IsPrivate = input.ReadBool();
            break;
          }
          case 40: {
            ViewsCount = input.ReadInt64();
            break;
          }
          case 50: {
            Content = input.ReadString();
            break;
          }
          case 58: {
            if (UploadTimestamp == null) {
              UploadTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(UploadTimestamp);
            break;
          }
          case 64: {
            Revision = input.ReadInt64();
            break;
          }
          case 72: {
            ListingStatus = (global::LorraLia.Loader.Api.ShareDataListingStatus) input.ReadEnum();
            break;
          }
          case 80: {
            PrivacyStatus = (global::LorraLia.Loader.Api.ShareDataPrivacyStatus) input.ReadEnum();
            break;
          }
          case 90: {
            ShareName = input.ReadString();
            break;
          }
          case 98: {
            Description = input.ReadString();
            break;
          }
          case 106: {
            userTags_.AddEntriesFrom(input, _repeated_userTags_codec);
            break;
          }
          case 114: {
            gameTags_.AddEntriesFrom(input, _repeated_gameTags_codec);
            break;
          }
          case 122: {
            PackConfigJson = input.ReadString();
            break;
          }
          case 130: {
            systemTags_.AddEntriesFrom(input, _repeated_systemTags_codec);
            break;
          }
          case 138: {
            PackedContent = input.ReadString();
            break;
          }
        }
      }
    #endif
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void proto::IBufferMessage.InternalMergeFrom(ref proto::ParseContext input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = proto::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            ShareId = input.ReadString();
            break;
          }
          case 18: {
            UserName = input.ReadString();
            break;
          }
          case 26: {
            ClientVersion = input.ReadString();
            break;
          }
          case 32: {
            IsPrivate = input.ReadBool();
            break;
          }
          case 40: {
            ViewsCount = input.ReadInt64();
            break;
          }
          case 50: {
            Content = input.ReadString();
            break;
          }
          case 58: {
            if (UploadTimestamp == null) {
              UploadTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(UploadTimestamp);
            break;
          }
          case 64: {
            Revision = input.ReadInt64();
            break;
          }
          case 72: {
            ListingStatus = (global::LorraLia.Loader.Api.ShareDataListingStatus) input.ReadEnum();
            break;
          }
          case 80: {
            PrivacyStatus = (global::LorraLia.Loader.Api.ShareDataPrivacyStatus) input.ReadEnum();
            break;
          }
          case 90: {
            ShareName = input.ReadString();
            break;
          }
          case 98: {
            Description = input.ReadString();
            break;
          }
          case 106: {
            userTags_.AddEntriesFrom(ref input, _repeated_userTags_codec);
            break;
          }
          case 114: {
            gameTags_.AddEntriesFrom(ref input, _repeated_gameTags_codec);
            break;
          }
          case 122: {
            PackConfigJson = input.ReadString();
            break;
          }
          case 130: {
            systemTags_.AddEntriesFrom(ref input, _repeated_systemTags_codec);
            break;
          }
          case 138: {
            PackedContent = input.ReadString();
            break;
          }
        }
      }
    #endif
    }

  }

  #endregion

}

#endregion Designer generated code
