namespace LorraLia.Loader.Api {

  #region Messages
  /// <summary>
  /// Field numbers are the wire identity of each field, so changing or reusing one breaks decoding
  /// between a client and server built from different copies; new fields need unused numbers.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class VersionResponse
  {

    /// <summary>Field number for the "ServerVersion" field.</summary>
    public const int ServerVersionFieldNumber = 1;

    /// <summary>Field number for the "LatestClientVersion" field.</summary>
    public const int LatestClientVersionFieldNumber = 2;
  }
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ClientInfoRequest
  {

    /// <summary>Field number for the "EnvironmentInfo" field.</summary>
    public const int EnvironmentInfoFieldNumber = 1;
  }
  /// <summary>
  /// LicenseKey at 1 stays independent of LicenseDurationResponse's field 1.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class LicenseKeyRequest
  {

    /// <summary>Field number for the "LicenseKey" field.</summary>
    public const int LicenseKeyFieldNumber = 1;
  }
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class LicenseDurationResponse
  {

    /// <summary>Field number for the "LicenseDuration" field.</summary>
    public const int LicenseDurationFieldNumber = 1;
  }

  #endregion

}
