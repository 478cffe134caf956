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
  /// Holds one release-notes item. Field numbers 1 to 5 are fixed in the wire format, so
  /// renumbering one would make messages from peers using the old numbers decode into the wrong
  /// field. The property is named for the "TwoLetterISOLanguageName" field, but its constant is
  /// LanguageFieldNumber.
  /// </summary>
  public sealed partial class ChangelogEntry
  {
    /// <summary>Field number for the "TwoLetterISOLanguageName" field.</summary>
    public const int LanguageFieldNumber = 5;
  }

  #endregion
}

#endregion Designer generated code
