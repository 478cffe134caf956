#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace LorraLia.Loader.Api {
  #region Messages
  /// <summary>
  /// Represents GetChangelog Request message
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ChangelogRangeRequest
  {
    /// <summary>Field number for the "FromVersion" field.</summary>
    public const int FromVersionFieldNumber = 1;

    /// <summary>Field number for the "ToVersion" field.</summary>
    public const int ToVersionFieldNumber = 2;

    /// <summary>Field number for the "Format" field.</summary>
    public const int FormatFieldNumber = 3;
  }

  /// <summary>
  /// Represents GetChangelog Response message
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ChangelogResponse
  {
    /// <summary>Field number for the "Changes" field.</summary>
    public const int ChangesFieldNumber = 1;
  }

  /// <summary>
  /// Holds one release-notes item. Field numbers 1 to 5 are fixed in the wire format, so
  /// renumbering one would make messages from peers using the old numbers decode into the wrong
  /// field. The property is named for the "TwoLetterISOLanguageName" field, but its constant is
  /// LanguageFieldNumber.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ChangelogEntry
  {
    /// <summary>Field number for the "Version" field.</summary>
    public const int VersionFieldNumber = 1;

    /// <summary>Field number for the "Content" field.</summary>
    public const int ContentFieldNumber = 2;

    /// <summary>Field number for the "ReleaseDate" field.</summary>
    public const int ReleaseDateFieldNumber = 3;

    /// <summary>Field number for the "Format" field.</summary>
    public const int FormatFieldNumber = 4;

    /// <summary>Field number for the "TwoLetterISOLanguageName" field.</summary>
    public const int LanguageFieldNumber = 5;
  }

  /// <summary>
  /// Lists message identifiers under field 1, and that number must stay in step with every peer
  /// that reads or writes this list.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class MessageIdList
  {
    /// <summary>Field number for the "MessageId" field.</summary>
    public const int MessageIdFieldNumber = 1;
  }
  #endregion
}

#endregion Designer generated code
