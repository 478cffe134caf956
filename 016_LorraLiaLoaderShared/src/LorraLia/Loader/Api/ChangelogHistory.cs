#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace LorraLia.Loader.Api {

    #region Messages
    /// <summary>
    ///   Represents a complete changelog history containing multiple changes
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class Changelog
    {
      /// <summary>Field number for the "changes" field.</summary>
      public const int ChangesFieldNumber = 1;
    }

    /// <summary>
    ///   Represents a single changelog entry with version, date and content
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class ChangelogEntry
    {
      /// <summary>Field number for the "version" field.</summary>
      public const int VersionFieldNumber = 1;

      /// <summary>Field number for the "content" field.</summary>
      public const int ContentFieldNumber = 2;

      /// <summary>Field number for the "release_date" field.</summary>
      public const int ReleaseDateFieldNumber = 3;

      /// <summary>Field number for the "format" field.</summary>
      public const int FormatFieldNumber = 4;

      /// <summary>Field number for the "TwoLetterISOLanguageName" field.</summary>
      public const int TwoLetterISOLanguageNameFieldNumber = 5;
    }

    #endregion
}
#endregion Designer generated code
