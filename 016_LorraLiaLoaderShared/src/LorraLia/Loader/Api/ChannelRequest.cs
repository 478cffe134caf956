/*
 * Declares the protobuf field number for a channel request's channel id; changing it breaks
 * decoding of requests already encoded.
 */
using System;

namespace LorraLia.Loader.Api
{
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed partial class ChannelRequest : global::Google.Protobuf.IMessage<ChannelRequest>, global::Google.Protobuf.IMessage, IEquatable<ChannelRequest>, global::Google.Protobuf.IDeepCloneable<ChannelRequest>, global::Google.Protobuf.IBufferMessage
    {
        public const int ChannelIdFieldNumber = 1;
    }
}
