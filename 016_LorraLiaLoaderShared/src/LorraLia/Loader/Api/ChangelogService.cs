#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace LorraLia.Loader.Api
{
#region Messages
/// <summary>
/// Request for release notes between two versions in a chosen format. The field numbers are the
/// protobuf wire tags, so changing one breaks decoding between loader and service builds that
/// disagree.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ChangelogRequest
{
  /// <summary>Field number for the "FromVersion" field.</summary>
  public const int FromVersionFieldNumber = 1;

  /// <summary>Field number for the "ToVersion" field.</summary>
  public const int ToVersionFieldNumber = 2;

  /// <summary>Field number for the "Format" field.</summary>
  public const int FormatFieldNumber = 3;
}

/// <summary>
/// Changes holds the returned entries; tag 1 must stay fixed across releases.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ChangelogResponse
{
  /// <summary>Field number for the "Changes" field.</summary>
  public const int ChangesFieldNumber = 1;
}

/// <summary>
/// One release note. ChangelogEntry reuses the name Format at tag 4, not 3, so the two types' tags
/// cannot be swapped.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed partial class ChangelogEntry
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
  public const int TwoLetterISOLanguageNameFieldNumber = 5;
}

/// <summary>
/// Lists message identifiers under tag 1.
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
