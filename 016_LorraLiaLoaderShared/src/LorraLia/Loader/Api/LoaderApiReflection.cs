/*
 * Defines the protobuf schema registration for the loader API messages and implements VersionInfo,
 * a message holding two strings. The static constructor rebuilds the file descriptor from a base64
 * payload assembled out of ResourceStrings pieces, links it to the Empty and Timestamp well-known
 * descriptors, and pairs each listed CLR message type with its parser and property names. Each
 * message's Descriptor property then picks its entry from MessageTypes by position, so that list
 * order and the order of the type-info entries must agree. VersionInfo writes only non-empty
 * fields, sizes itself the same way, and carries unrecognised fields through copy, merge and
 * serialization.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace LorraLia.Loader.Api {
  /// <summary>Holder for reflection information of the loader messages.</summary>
  public static partial class LoaderApiReflection {
    #region Descriptor
    /// <summary>
    /// Assigned once by the static constructor, so any access to Descriptor or to a message's
    /// Descriptor triggers the full descriptor build first.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    static LoaderApiReflection() {
      // The concatenated ResourceStrings pieces form one base64 text, so their order matters; a
      // misplaced piece makes FromBase64String or descriptor parsing fail in the type initializer.
      // The two leading nulls mean no file-level enums or extensions. Each string array names the
      // generated properties for one message, field by field. AssemblyKeyMessage alone declares
      // one nested descriptor slot, filled with null because no CLR type is generated for it.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(global::System.Convert.FromBase64String(ResourceStrings.GetString(12452) + ResourceStrings.GetString(12387) + ResourceStrings.GetString(12334) + ResourceStrings.GetString(12781) + ResourceStrings.GetString(12712) + ResourceStrings.GetString(12663) + ResourceStrings.GetString(12594) + ResourceStrings.GetString(13041) + ResourceStrings.GetString(12988) + ResourceStrings.GetString(12923) + ResourceStrings.GetString(12870) + ResourceStrings.GetString(12805) + ResourceStrings.GetString(13248) + ResourceStrings.GetString(13199) + ResourceStrings.GetString(13130) + ResourceStrings.GetString(13065) + ResourceStrings.GetString(13524) + ResourceStrings.GetString(13459) + ResourceStrings.GetString(13406) + ResourceStrings.GetString(13341) + ResourceStrings.GetString(13784) + ResourceStrings.GetString(13735) + ResourceStrings.GetString(13666) + ResourceStrings.GetString(13601) + ResourceStrings.GetString(14060) + ResourceStrings.GetString(13995) + ResourceStrings.GetString(13942) + ResourceStrings.GetString(13877) + ResourceStrings.GetString(14320) + ResourceStrings.GetString(14271) + ResourceStrings.GetString(14202) + ResourceStrings.GetString(14137) + ResourceStrings.GetString(14084) + ResourceStrings.GetString(14531) + ResourceStrings.GetString(14478) + ResourceStrings.GetString(14413) + ResourceStrings.GetString(14344) + ResourceStrings.GetString(14807) + ResourceStrings.GetString(14738) + ResourceStrings.GetString(14673) + ResourceStrings.GetString(14620) + ResourceStrings.GetString(15067) + ResourceStrings.GetString(15014) + ResourceStrings.GetString(14949) + ResourceStrings.GetString(14880) + ResourceStrings.GetString(15343) + ResourceStrings.GetString(15274) + ResourceStrings.GetString(15209) + ResourceStrings.GetString(15156)), new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, }, new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.VersionInfo), global::LorraLia.Loader.Api.VersionInfo.Parser, new[]{ ResourceStrings.GetString(15151), ResourceStrings.GetString(15133) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.EnvironmentReport), global::LorraLia.Loader.Api.EnvironmentReport.Parser, new[]{ ResourceStrings.GetString(15105) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.LoginRequest), global::LorraLia.Loader.Api.LoginRequest.Parser, new[]{ ResourceStrings.GetString(15601), ResourceStrings.GetString(15604), ResourceStrings.GetString(15105) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.SystemInfo), global::LorraLia.Loader.Api.SystemInfo.Parser, new[]{ ResourceStrings.GetString(15587), ResourceStrings.GetString(15583), ResourceStrings.GetString(15560), ResourceStrings.GetString(15547), ResourceStrings.GetString(15541) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.StartupInfo), global::LorraLia.Loader.Api.StartupInfo.Parser, new[]{ ResourceStrings.GetString(15523), ResourceStrings.GetString(15515), ResourceStrings.GetString(15151), ResourceStrings.GetString(15133), ResourceStrings.GetString(15505) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.ClientVersionRequest), global::LorraLia.Loader.Api.ClientVersionRequest.Parser, new[]{ ResourceStrings.GetString(15541) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.AssemblyKeyMessage), global::LorraLia.Loader.Api.AssemblyKeyMessage.Parser, new[]{ ResourceStrings.GetString(15511) }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.TextMessage), global::LorraLia.Loader.Api.TextMessage.Parser, new[]{ ResourceStrings.GetString(15481) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.TextReply), global::LorraLia.Loader.Api.TextReply.Parser, new[]{ ResourceStrings.GetString(15481) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.MemberList), global::LorraLia.Loader.Api.MemberList.Parser, new[]{ ResourceStrings.GetString(15473), ResourceStrings.GetString(15464) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.ChatMessage), global::LorraLia.Loader.Api.ChatMessage.Parser, new[]{ ResourceStrings.GetString(15460), ResourceStrings.GetString(15449), ResourceStrings.GetString(15440), ResourceStrings.GetString(15432), ResourceStrings.GetString(15426) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.ChannelMessage), global::LorraLia.Loader.Api.ChannelMessage.Parser, new[]{ ResourceStrings.GetString(15410), ResourceStrings.GetString(15481) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.ChannelIdRequest), global::LorraLia.Loader.Api.ChannelIdRequest.Parser, new[]{ ResourceStrings.GetString(15410) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.SharedContent), global::LorraLia.Loader.Api.SharedContent.Parser, new[]{ ResourceStrings.GetString(15404), ResourceStrings.GetString(15396), ResourceStrings.GetString(15541), ResourceStrings.GetString(15391), ResourceStrings.GetString(15369), ResourceStrings.GetString(15440), ResourceStrings.GetString(15362) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.ShareInfo), global::LorraLia.Loader.Api.ShareInfo.Parser, new[]{ ResourceStrings.GetString(15404) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.VersionRange), global::LorraLia.Loader.Api.VersionRange.Parser, new[]{ ResourceStrings.GetString(15858), ResourceStrings.GetString(15854) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.ChangeSet), global::LorraLia.Loader.Api.ChangeSet.Parser, new[]{ ResourceStrings.GetString(15832) }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LorraLia.Loader.Api.ReleaseInfo), global::LorraLia.Loader.Api.ReleaseInfo.Parser, new[]{ ResourceStrings.GetString(15824), ResourceStrings.GetString(15440), ResourceStrings.GetString(15816) }, null, null, null, null)
        }));
    }
    #endregion
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed partial class VersionInfo : pb::IMessage<VersionInfo>, pb::IBufferMessage {
    /// <summary>
    /// The factory lambda gives the parser a fresh, empty VersionInfo for every parse, so parsed
    /// messages never share state.
    /// </summary>
    private static readonly pb::MessageParser<VersionInfo> _parser = new pb::MessageParser<VersionInfo>(() => new VersionInfo());
    /// <summary>
    /// Holds fields read from the wire that this schema does not know; stays null until such a
    /// field is seen or merged in.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Field numbers are part of the wire format: this one yields tag 10 on write, so changing it
    /// breaks compatibility with existing peers.
    /// </summary>
    public const int ServerVersionFieldNumber = 1;
    /// <summary>
    /// Empty string is the proto3 default; it means "unset" and is never written to the wire.
    /// </summary>
    private string serverVersion_ = "";
    /// <summary>
    /// Field number 2 yields tag 18 on write.
    /// </summary>
    public const int LatestClientVersionFieldNumber = 2;
    private string latestClientVersion_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<VersionInfo> Parser {
      get { return _parser; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 assumes VersionInfo is the first message in the descriptor, matching its first
      // place in the type-info list above.
      get { return global::LorraLia.Loader.Api.LoaderApiReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VersionInfo() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VersionInfo(VersionInfo other) : this() {
      serverVersion_ = other.serverVersion_;
      latestClientVersion_ = other.latestClientVersion_;
      // Strings are immutable and can be shared, but the unknown-field set is cloned so later
      // merges into the copy do not touch the original.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VersionInfo Clone() {
      return new VersionInfo(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ServerVersion {
      get { return serverVersion_; }
      set {
        // CheckNotNull throws on null, so the backing field is never null; every Length test in
        // this class depends on that.
        serverVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string LatestClientVersion {
      get { return latestClientVersion_; }
      set {
        // Same non-null rule as ServerVersion; assign "" to clear the field.
        latestClientVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // A non-VersionInfo argument becomes null through the cast and therefore compares unequal.
      return Equals(other as VersionInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(VersionInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // String inequality here is an ordinal value comparison, so two separately built messages
      // with the same text are equal.
      if (ServerVersion != other.ServerVersion) return false;
      if (LatestClientVersion != other.LatestClientVersion) return false;
      // Unknown fields count toward equality, so two messages with identical known fields but
      // different extra wire data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only non-empty fields, so a default message hashes to 1,
      // consistent with Equals treating "" as the unset value.
      int hash = 1;
      if (ServerVersion.Length != 0) hash ^= ServerVersion.GetHashCode();
      if (LatestClientVersion.Length != 0) hash ^= LatestClientVersion.GetHashCode();
      if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON text for debugging rather than in the binary wire form.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Delegates to the library, which calls InternalWriteTo below with a write context over the
      // stream.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Empty strings are skipped, which keeps the output identical to that of an unset field.
      if (ServerVersion.Length != 0) {
        // Tag 10 is (field 1 << 3) | wire type 2 (length-delimited), i.e. 8 + 2.
        output.WriteRawTag(10);
        output.WriteString(ServerVersion);
      }
      if (LatestClientVersion.Length != 0) {
        // Tag 18 is (2 << 3) | 2, marking field 2 as a length-delimited string.
        output.WriteRawTag(18);
        output.WriteString(LatestClientVersion);
      }
      // Unknown fields are written after the known ones, so data this schema does not recognise
      // survives a read-and-write round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must mirror InternalWriteTo exactly; a mismatch would make preallocated buffers too small
      // or leave trailing bytes.
      int size = 0;
      if (ServerVersion.Length != 0) {
        // One byte for tag 10 plus the string's length prefix and UTF-8 bytes; for "1.2" that is 1
        // + (1 + 3) = 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ServerVersion);
      }
      if (LatestClientVersion.Length != 0) {
        // Same one-byte tag cost for tag 18; a 200-byte string needs a two-byte length varint,
        // giving 1 + 2 + 200 = 203.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LatestClientVersion);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(VersionInfo other) {
      // Merging from null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only non-empty values overwrite, so a merge can never reset a field back to ""; to clear
      // it, assign "" directly.
      if (other.ServerVersion.Length != 0) {
        ServerVersion = other.ServerVersion;
      }
      if (other.LatestClientVersion.Length != 0) {
        LatestClientVersion = other.LatestClientVersion;
      }
      // Combines both unknown-field sets; the result stays null only if neither side had any.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands the stream to the library's buffer-based parsing, which fills this instance; fields
      // already set are overwritten by values read from the stream, not cleared first.
      input.ReadRawMessage(this);
    }

  }
  #endregion
}
