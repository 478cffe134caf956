/*
 * Declares MessageIdList, which holds only the constant 1 as the protobuf field number of its
 * message_id field.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace LorraLia.Loader.Api {

    #region Messages
    /// <summary>
    /// The nq specifier makes the debugger show the ToString result without surrounding quotes.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class MessageIdList
    {
      /// <summary>Field number for the "message_id" field.</summary>
      public const int MessageIdFieldNumber = 1;
    }

    #endregion
}
#endregion Designer generated code
