#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace LorraLia.Loader.Api {

  #region Messages

  /// <summary>
  /// Full details of a shared pack. Each constant is the protobuf tag written on the wire for that
  /// field, so a number must never be changed or reused once peers exchange this message; renaming
  /// the constant is harmless. New fields need the next unused number, 18 here.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ShareDataDetail {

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

  }

  /// <summary>
  /// Access data for downloading one pack. Its numbering is separate from ShareDataDetail: Revision
  /// is field 3 here, not 8, so each message must be read with its own constants.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ShareDataPackAccess {

    /// <summary>Field number for the "ShareId" field.</summary>
    public const int ShareIdFieldNumber = 1;
    /// <summary>Field number for the "ShareKey" field.</summary>
    public const int ShareKeyFieldNumber = 2;
    /// <summary>Field number for the "Revision" field.</summary>
    public const int RevisionFieldNumber = 3;
    /// <summary>Field number for the "DownloadPolicy" field.</summary>
    public const int DownloadPolicyFieldNumber = 4;

  }

  /// <summary>
  /// Reference to one revision of a shared pack. ShareId keeps tag 1 in all three messages, while
  /// Revision is 2 here, 3 in ShareDataPackAccess and 8 in ShareDataDetail.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ShareDataRevision {

    /// <summary>Field number for the "ShareId" field.</summary>
    public const int ShareIdFieldNumber = 1;
    /// <summary>Field number for the "Revision" field.</summary>
    public const int RevisionFieldNumber = 2;

  }
  #endregion

}

#endregion Designer generated code
