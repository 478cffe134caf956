namespace LorraLia.Loader.Api {
  /// <summary>
  /// Each field number is the field's identity on the wire. Renumbering a field breaks parsing
  /// against a server built with the old numbers, even if names stay the same.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class LoginRequest
  {
    /// <summary>Field number for the "user" field.</summary>
    public const int UserFieldNumber = 1;

    /// <summary>Field number for the "password_hash" field.</summary>
    public const int PasswordHashFieldNumber = 2;

    /// <summary>Field number for the "environmentInfo" field.</summary>
    public const int EnvironmentInfoFieldNumber = 3;
  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class EnvironmentInfo
  {
    /// <summary>Field number for the "machine_name" field.</summary>
    public const int MachineNameFieldNumber = 1;

    /// <summary>Field number for the "hardwareId" field.</summary>
    public const int HardwareIdFieldNumber = 2;

    /// <summary>Field number for the "framework_version" field.</summary>
    public const int FrameworkVersionFieldNumber = 4;

    /// <summary>Field number for the "os_version" field.</summary>
    public const int OsVersionFieldNumber = 5;

    /// <summary>Field number for the "clientVersion" field.</summary>
    public const int ClientVersionFieldNumber = 6;

    /// <summary>Field number for the "application_instance_id" field.</summary>
    public const int ApplicationInstanceIdFieldNumber = 7;
  }

  /// <summary>
  /// Field number 3 is unassigned in this message, as in EnvironmentInfo. Any new field here that
  /// takes 3 must match what the server expects at 3, since peers match fields only by number.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class LoginResponse {
    /// <summary>Field number for the "license" field.</summary>
    public const int LicenseFieldNumber = 1;

    /// <summary>Field number for the "token" field.</summary>
    public const int TokenFieldNumber = 2;

    /// <summary>Field number for the "server_version" field.</summary>
    public const int ServerVersionFieldNumber = 4;

    /// <summary>Field number for the "latestClientVersion" field.</summary>
    public const int LatestClientVersionFieldNumber = 5;

    /// <summary>Field number for the "blobs" field.</summary>
    public const int BlobsFieldNumber = 6;
  }

  /// <summary>
  /// Field numbers are scoped per message. The 1 here does not clash with EnvironmentInfo's
  /// clientVersion at 6.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class VersionCheckRequest {
    /// <summary>Field number for the "clientVersion" field.</summary>
    public const int ClientVersionFieldNumber = 1;
  }
}
