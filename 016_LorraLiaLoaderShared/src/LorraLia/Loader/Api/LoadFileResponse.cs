/*
 * Defines a protobuf message that holds one optional nested EnvironmentInfo at field 1, together
 * with what Google.Protobuf needs to copy, compare, size, write and parse it. Writing starts in
 * WriteTo, which hands off to the buffer-based InternalWriteTo. Parsing starts in
 * MergeFrom(CodedInputStream), which leads to InternalMergeFrom, where a loop runs over the
 * incoming tags. Fields the parser doesn't recognise are kept in _unknownFields, so they survive a
 * parse-then-write round trip. CalculateSize has to match, byte for byte, what InternalWriteTo
 * emits.
 */
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace LorraLia.Loader.Api;

public sealed class LoadFileResponse : pb::IMessage<LoadFileResponse>
    , pb::IBufferMessage
    , global::System.IEquatable<LoadFileResponse>
    , pb::IDeepCloneable<LoadFileResponse>
{
    /// <summary>
    /// Holds tags that were read but not understood; it stays null until the first such field
    /// arrives and is written back after the known field.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    public const int EnvironmentInfo_FieldNumber = 1;

    /// <summary>
    /// Shared parser whose factory gives each parse a fresh, empty instance to merge into.
    /// </summary>
    private static readonly pb::MessageParser<LoadFileResponse> _parser =
        new pb::MessageParser<LoadFileResponse>(() =>
            new LoadFileResponse());

    private EnvironmentInfo environmentInfo_;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<LoadFileResponse> Parser
    {
        get { return _parser; }
    }

    /// <summary>
    /// Looks up this message's descriptor by its position in the reflection descriptor's message
    /// list, so index 1 has to stay aligned with that list.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor =>
        LorraLia_Loader_ApiReflection.Descriptor.MessageTypes[1];

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor => Descriptor;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public LoadFileResponse()
    {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public LoadFileResponse(LoadFileResponse other) : this()
    {
        // Deep copy: the nested message is cloned rather than shared, so edits to the copy don't
        // reach the original.
        environmentInfo_ = other.environmentInfo_ != null ? other.environmentInfo_.Clone() : null;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public LoadFileResponse Clone()
    {
        return new LoadFileResponse(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public EnvironmentInfo EnvironmentInfo
    {
        get { return environmentInfo_; }
        set { environmentInfo_ = value; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other)
    {
        return Equals(other as LoadFileResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(LoadFileResponse other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        // Static object.Equals treats two nulls as equal and otherwise defers to EnvironmentInfo's
        // own Equals.
        if (!Equals(EnvironmentInfo, other.EnvironmentInfo))
        {
            return false;
        }

        return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode()
    {
        // Starts at 1 and XORs in only the parts that are present, so an empty message hashes to
        // 1.
        var hash = 1;
        if (environmentInfo_ != null)
        {
            hash ^= EnvironmentInfo.GetHashCode();
        }

        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }

        return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString()
    {
        return JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
    {
        if (environmentInfo_ != null)
        {
            // Tag 10 is field 1 with the length-delimited wire type, (1 << 3) | 2; a null nested
            // message is left out entirely.
            output.WriteRawTag(10);
            output.WriteMessage(EnvironmentInfo);
        }

        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize()
    {
        var size = 0;
        if (environmentInfo_ != null)
        {
            // Adds one byte for tag 10 plus the nested message's length prefix and body; this has
            // to stay in step with InternalWriteTo.
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(EnvironmentInfo);
        }

        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }

        return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(LoadFileResponse other)
    {
        if (other == null)
        {
            return;
        }

        // A present nested message is merged field by field into the existing one, which is
        // created first if absent, rather than replacing it.
        if (other.environmentInfo_ != null)
        {
            if (environmentInfo_ == null)
            {
                EnvironmentInfo = new EnvironmentInfo();
            }

            EnvironmentInfo.MergeFrom(other.EnvironmentInfo);
        }

        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
    {
        uint tag;
        // ReadTag returns 0 at the end of input, which ends the loop.
        while ((tag = input.ReadTag()) != 0)
        {
            switch (tag)
            {
                default:
                    // Any tag other than 10 is stored as unknown rather than rejected, including
                    // field 1 sent with another wire type.
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 10:
                    {
                        // Repeated occurrences of field 1 merge into the same instance instead of
                        // overwriting it.
                        if (environmentInfo_ == null)
                        {
                            EnvironmentInfo = new EnvironmentInfo();
                        }

                        input.ReadMessage(EnvironmentInfo);
                        break;
                    }
            }
        }
    }
}
