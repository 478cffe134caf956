#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace LorraLia.Loader.Api {
#region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ChangelogRequest : pb::IMessage<ChangelogRequest>, pb::IBufferMessage {
    /// <summary>Field number for the "FromVersion" field.</summary>
    public const int FromVersionFieldNumber = 1;

    /// <summary>Field number for the "ToVersion" field.</summary>
    public const int ToVersionFieldNumber = 2;

    /// <summary>Field number for the "Format" field.</summary>
    public const int FormatFieldNumber = 3;
  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ChangelogResponse : pb::IMessage<ChangelogResponse>, pb::IBufferMessage {
    /// <summary>Field number for the "Changes" field.</summary>
    public const int ChangesFieldNumber = 1;
  }

#endregion Messages
}
#endregion
