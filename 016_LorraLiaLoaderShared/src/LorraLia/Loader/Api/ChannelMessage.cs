/*
 * Declares the protobuf field numbers for a channel message's channel id and message; encoded data
 * identifies each field by these numbers, not by name.
 */
using System;

namespace LorraLia.Loader.Api
{
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class ChannelMessage : global::Google.Protobuf.IMessage<ChannelMessage>, global::Google.Protobuf.IMessage, IEquatable<ChannelMessage>, global::Google.Protobuf.IDeepCloneable<ChannelMessage>, global::Google.Protobuf.IBufferMessage
    {
        public const int ChannelIdFieldNumber = 1;

        public const int MessageFieldNumber = 2;
    }
}
