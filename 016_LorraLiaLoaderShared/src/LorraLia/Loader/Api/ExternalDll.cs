using Google.Protobuf;
using Google.Protobuf.Collections;

namespace LorraLia.Loader.Api
{
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class LoginRequest
    {
        public const int UserFieldNumber = 1;
        public const int PasswordHashFieldNumber = 2;
        public const int EnvironmentInfoFieldNumber = 3;

        /// <summary>
        /// Strings start as empty rather than null, matching the protobuf default for an unset
        /// string.
        /// </summary>
        public string User { get; set; } = "";

        public string PasswordHash { get; set; } = "";

        /// <summary>
        /// Defaults to null when no environment details are set, unlike the string fields.
        /// </summary>
        public EnvironmentInfo EnvironmentInfo { get; set; }
    }

    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class EnvironmentInfo
    {
        public const int MachineNameFieldNumber = 1;
        public const int HardwareIdFieldNumber = 2;
        /// <summary>
        /// Field numbers identify values on the wire, so changing one breaks compatibility with
        /// peers that use the old number. Number 3 is not assigned in this class.
        /// </summary>
        public const int FrameworkVersionFieldNumber = 4;
        public const int OsVersionFieldNumber = 5;
        public const int ClientVersionFieldNumber = 6;
        public const int ApplicationInstanceIdFieldNumber = 7;

        public string MachineName { get; set; } = "";

        public string HardwareId { get; set; } = "";

        public string FrameworkVersion { get; set; } = "";

        public string OsVersion { get; set; } = "";

        public string ClientVersion { get; set; } = "";

        public string ApplicationInstanceId { get; set; } = "";
    }

    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class LoginResponse
    {
        public const int LicenseFieldNumber = 1;
        public const int TokenFieldNumber = 2;
        public const int ServerVersionFieldNumber = 4;
        public const int LatestClientVersionFieldNumber = 5;
        /// <summary>
        /// Number 3 is not assigned in this message.
        /// </summary>
        public const int BlobsFieldNumber = 6;

        public string License { get; set; } = "";

        public string Token { get; set; } = "";

        public string ServerVersion { get; set; } = "";

        public string LatestClientVersion { get; set; } = "";

        /// <summary>
        /// Getter-only, so callers must add to or clear this collection rather than replace it.
        /// </summary>
        public RepeatedField<string> Blobs { get; } = new RepeatedField<string>();
    }

    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class VersionRequest
    {
        public const int ClientVersionFieldNumber = 1;

        public string ClientVersion { get; set; } = "";
    }
}
