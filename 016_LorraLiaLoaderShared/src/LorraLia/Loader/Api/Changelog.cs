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

    #endregion
}
#endregion Designer generated code
