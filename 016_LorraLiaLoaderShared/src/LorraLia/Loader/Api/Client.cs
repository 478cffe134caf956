#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace LorraLia.Loader.Api {
#region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ShareDataPackInfo : pb::IMessage<ShareDataPackInfo>, pb::IBufferMessage {
    /// <summary>Field number for the "ShareId" field.</summary>
    public const int ShareIdFieldNumber = 1;

    /// <summary>Field number for the "ShareKey" field.</summary>
    public const int ShareKeyFieldNumber = 2;

    /// <summary>Field number for the "Revision" field.</summary>
    public const int RevisionFieldNumber = 3;

    /// <summary>Field number for the "DownloadPolicy" field.</summary>
    public const int DownloadPolicyFieldNumber = 4;
  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ShareDataPackRevision : pb::IMessage<ShareDataPackRevision>, pb::IBufferMessage {
    /// <summary>Field number for the "ShareId" field.</summary>
    public const int ShareIdFieldNumber = 1;

    /// <summary>Field number for the "Revision" field.</summary>
    public const int RevisionFieldNumber = 2;
  }

#endregion Messages
}
#endregion
