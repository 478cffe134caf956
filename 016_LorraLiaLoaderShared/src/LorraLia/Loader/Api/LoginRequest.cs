/*
 * Defines the protobuf login request: two strings, User at field 1 and PasswordHash at field 2,
 * and an optional nested EnvironmentInfo at field 3. The strings default to empty and their
 * setters refuse null, so the code here reads Length without null checks. An empty string counts
 * as unset, so it is not written, not sized and not hashed. Serialization goes from WriteTo into
 * the buffer-based InternalWriteTo, and CalculateSize has to predict exactly the bytes that method
 * emits. Unrecognised fields are carried in _unknownFields and written back after the known ones.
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

public sealed partial class LoginRequest : pb::IMessage<LoginRequest>
    , pb::IBufferMessage
    , global::System.IEquatable<LoginRequest>
    , pb::IDeepCloneable<LoginRequest>
{
    /// <summary>
    /// Unrecognised tags, kept for round-tripping; null until one is merged in.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Field numbers on the wire. All three fields are length-delimited, so each write tag is
    /// (number &lt;&lt; 3) | 2, giving 10, 18 and 26.
    /// </summary>
    public const int User_FieldNumber = 1;
    public const int PasswordHash_FieldNumber = 2;
    public const int EnvironmentInfo_FieldNumber = 3;

    private EnvironmentInfo environmentInfo_;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<LoginRequest> Parser
    {
        get { return _parser; }
    }

    /// <summary>
    /// Index 2 picks this type's entry by its position in the reflection descriptor's message list.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor =>
        LorraLia_Loader_ApiReflection.Descriptor.MessageTypes[2];

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor => Descriptor;

    /// <summary>
    /// Starts empty rather than null so the Length checks below never throw; "" is also the proto3
    /// default that means absent.
    /// </summary>
    private string user_ = "";

    private string passwordHash_ = "";

    [global::System.Diagnostics.DebuggerNonUserCode]
    public LoginRequest()
    {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public LoginRequest(LoginRequest other) : this()
    {
        // Strings are immutable, so sharing the references is enough; only the nested message
        // needs Clone.
        user_ = other.user_;
        passwordHash_ = other.passwordHash_;
        environmentInfo_ = other.environmentInfo_ != null ? other.environmentInfo_.Clone() : null;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public LoginRequest Clone()
    {
        return new LoginRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public string User
    {
        get { return user_; }
        set
        {
            // CheckNotNull throws on null, which keeps the non-null rule that the Length checks
            // rely on.
            user_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public string PasswordHash
    {
        get { return passwordHash_; }
        set
        {
            passwordHash_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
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
        return Equals(other as LoginRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(LoginRequest other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        // Ordinal string comparison; an unset value and an explicitly empty one can't be told
        // apart and compare equal.
        if (User != other.User)
        {
            return false;
        }

        if (PasswordHash != other.PasswordHash)
        {
            return false;
        }

        if (!Equals(EnvironmentInfo, other.EnvironmentInfo))
        {
            return false;
        }

        return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode()
    {
        var hash = 1;
        // Empty strings are skipped so they hash the same as unset ones; a message with nothing
        // set hashes to 1.
        if (User.Length != 0)
        {
            hash ^= User.GetHashCode();
        }

        if (PasswordHash.Length != 0)
        {
            hash ^= PasswordHash.GetHashCode();
        }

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
        if (User.Length != 0)
        {
            // Field 1 is written as tag 10 followed by the length-prefixed UTF-8 string; fields go
            // out in field-number order.
            output.WriteRawTag(10);
            output.WriteString(User);
        }

        if (PasswordHash.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(PasswordHash);
        }

        if (environmentInfo_ != null)
        {
            // Tag 26 is (3 << 3) | 2; a null nested message is omitted.
            output.WriteRawTag(26);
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
        if (User.Length != 0)
        {
            // Adds the tag byte plus ComputeStringSize, which counts the length prefix and the
            // UTF-8 bytes; for "ab" that is 1 + 1 + 2 = 4.
            size += 1 + pb::CodedOutputStream.ComputeStringSize(User);
        }

        if (PasswordHash.Length != 0)
        {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(PasswordHash);
        }

        if (environmentInfo_ != null)
        {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(EnvironmentInfo);
        }

        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }

        return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(LoginRequest other)
    {
        if (other == null)
        {
            return;
        }

        // Only non-empty strings overwrite, so merging in a message with an empty User keeps the
        // current value.
        if (other.User.Length != 0)
        {
            User = other.User;
        }

        if (other.PasswordHash.Length != 0)
        {
            PasswordHash = other.PasswordHash;
        }

        // The nested message is merged recursively into the existing one, which is created first
        // if absent, rather than replaced.
        if (other.environmentInfo_ != null)
        {
            if (environmentInfo_ == null)
            {
                EnvironmentInfo = new EnvironmentInfo();
            }

            EnvironmentInfo.MergeFrom(other.EnvironmentInfo);
        }

        // UnknownFieldSet.MergeFrom returns the combined set, possibly as a new instance, so the
        // result is assigned back.
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input)
    {
        // ReadRawMessage drives parsing through the message's buffer-based merge, where the
        // per-field handling happens.
        input.ReadRawMessage(this);
    }

    /// <summary>
    /// Shared parser whose factory yields a fresh instance for each parse; as a static readonly
    /// field it is initialised before Parser is first read, even though it is declared last.
    /// </summary>
    private static readonly pb::MessageParser<LoginRequest> _parser =
        new pb::MessageParser<LoginRequest>(() =>
            new LoginRequest());
}
