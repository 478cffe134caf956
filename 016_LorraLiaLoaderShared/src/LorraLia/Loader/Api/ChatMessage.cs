/*
 * Declares three sealed classes that hold only integer constants numbering the fields of a chat
 * message, a message tied to a channel, and a channel request; the classes have no state or
 * methods, so callers read the constants directly.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace LorraLia.Loader.Api {
#region Messages
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ChatMessage
{
    /// <summary>
    /// The numbers run from 1 to 6 with no gaps, and each must stay distinct within this class.
    /// </summary>
    public const int IdFieldNumber = 1;
    public const int UsernameFieldNumber = 2;
    public const int ContentFieldNumber = 3;
    public const int TimestampFieldNumber = 4;
    public const int EditedTimestampFieldNumber = 5;
    public const int IsReadFieldNumber = 6;
}

[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ChannelMessage
{
    /// <summary>
    /// Both ChannelMessage and ChannelRequest use 1 for ChannelId; they do not clash because each
    /// class numbers its fields separately.
    /// </summary>
    public const int ChannelIdFieldNumber = 1;
    public const int MessageFieldNumber = 2;
}

[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ChannelRequest
{
    public const int ChannelIdFieldNumber = 1;
}

#endregion Messages
}
#endregion Designer generated code
