using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace LorraLia.Loader.Api
{
    public sealed partial class SystemInfo : IMessage<SystemInfo>, IBufferMessage
    {
        private static readonly MessageParser<SystemInfo> parser = new MessageParser<SystemInfo>(() => new SystemInfo());

        private UnknownFieldSet _unknownFields;

        public const int MachineNameFieldNumber = 1;
        public const int HardwareIdFieldNumber = 2;
        public const int FrameworkVersionFieldNumber = 4;
        public const int OsVersionFieldNumber = 5;
        public const int ClientVersionFieldNumber = 6;

        private string machineName_ = "";
        private string hardwareId_ = "";
        private string frameworkVersion_ = "";
        private string osVersion_ = "";
        private string clientVersion_ = "";

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<SystemInfo> Parser => parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => LoaderApiReflection.Descriptor.MessageTypes[3];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SystemInfo()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SystemInfo(SystemInfo other) : this()
        {
            machineName_ = other.machineName_;
            hardwareId_ = other.hardwareId_;
            frameworkVersion_ = other.frameworkVersion_;
            osVersion_ = other.osVersion_;
            clientVersion_ = other.clientVersion_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SystemInfo Clone()
        {
            return new SystemInfo(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string MachineName
        {
            get => machineName_;
            set => machineName_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string HardwareId
        {
            get => hardwareId_;
            set => hardwareId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string FrameworkVersion
        {
            get => frameworkVersion_;
            set => frameworkVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string OsVersion
        {
            get => osVersion_;
            set => osVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ClientVersion
        {
            get => clientVersion_;
            set => clientVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as SystemInfo);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(SystemInfo other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (MachineName != other.MachineName) return false;
            if (HardwareId != other.HardwareId) return false;
            if (FrameworkVersion != other.FrameworkVersion) return false;
            if (OsVersion != other.OsVersion) return false;
            if (ClientVersion != other.ClientVersion) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            var hash = 1;
            if (MachineName.Length != 0) hash ^= MachineName.GetHashCode();
            if (HardwareId.Length != 0) hash ^= HardwareId.GetHashCode();
            if (FrameworkVersion.Length != 0) hash ^= FrameworkVersion.GetHashCode();
            if (OsVersion.Length != 0) hash ^= OsVersion.GetHashCode();
            if (ClientVersion.Length != 0) hash ^= ClientVersion.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (MachineName.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(MachineName);
            }
            if (HardwareId.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(HardwareId);
            }
            if (FrameworkVersion.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(FrameworkVersion);
            }
            if (OsVersion.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(OsVersion);
            }
            if (ClientVersion.Length != 0)
            {
                output.WriteRawTag(50);
                output.WriteString(ClientVersion);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            var size = 0;
            if (MachineName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(MachineName);
            }
            if (HardwareId.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(HardwareId);
            }
            if (FrameworkVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(FrameworkVersion);
            }
            if (OsVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(OsVersion);
            }
            if (ClientVersion.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ClientVersion);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(SystemInfo other)
        {
            if (other == null)
            {
                return;
            }
            if (other.MachineName.Length != 0)
            {
                MachineName = other.MachineName;
            }
            if (other.HardwareId.Length != 0)
            {
                HardwareId = other.HardwareId;
            }
            if (other.FrameworkVersion.Length != 0)
            {
                FrameworkVersion = other.FrameworkVersion;
            }
            if (other.OsVersion.Length != 0)
            {
                OsVersion = other.OsVersion;
            }
            if (other.ClientVersion.Length != 0)
            {
                ClientVersion = other.ClientVersion;
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }
    }
}
