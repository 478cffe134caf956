#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace LorraLia.Loader.Api {
  /// <summary>
  /// Protobuf field numbers for the pack details message. A number, once data has been written with
  /// it, must never be renumbered or reused: encoded bytes carry only the number, so a change makes
  /// old payloads decode into the wrong field. Numbers 1 to 15 take one tag byte on the wire, 16
  /// and up take two.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ShareDataDetails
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
  }

  /// <summary>
  /// Field numbers for the key used to open a shared pack. Share id and revision sit at different
  /// numbers here than in the details message, so each message must be read with its own constants.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ShareKeyInfo
  {
    /// <summary>Field number for the "share_id" field.</summary>
    public const int ShareIdFieldNumber = 1;

    /// <summary>Field number for the "share_key" field.</summary>
    public const int ShareKeyFieldNumber = 2;

    /// <summary>Field number for the "revision" field.</summary>
    public const int RevisionFieldNumber = 3;
  }

  /// <summary>
  /// Field numbers for a pack's revision. Revision is field 2 here but field 3 in the key message
  /// and field 8 in the details message.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ShareRevisionInfo
  {
    /// <summary>Field number for the "share_id" field.</summary>
    public const int ShareIdFieldNumber = 1;

    /// <summary>Field number for the "revision" field.</summary>
    public const int RevisionFieldNumber = 2;
  }
}

#endregion Designer generated code
