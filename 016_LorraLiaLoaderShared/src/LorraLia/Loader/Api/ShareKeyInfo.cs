#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace LorraLia.Loader.Api {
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

}

#endregion Designer generated code
