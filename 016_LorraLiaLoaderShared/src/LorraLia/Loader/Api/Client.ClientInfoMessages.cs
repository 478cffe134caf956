namespace LorraLia.Loader.Api;

/// <summary>
/// Field numbers identify each field on the wire, so client and server must agree on them.
/// Renumbering breaks decoding against a peer built with the old numbers. Number 3 has no field
/// here, so any use of it must match the peer.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class ClientInfoRequest2
{
    /// <summary>Field number for the "machine_name" field.</summary>
    public const int MachineNameFieldNumber = 1;

    /// <summary>Field number for the "hardware_id" field.</summary>
    public const int HardwareIdFieldNumber = 2;

    /// <summary>Field number for the "framework_version" field.</summary>
    public const int FrameworkVersionFieldNumber = 4;

    /// <summary>Field number for the "os_version" field.</summary>
    public const int OsVersionFieldNumber = 5;

    /// <summary>Field number for the "client_version" field.</summary>
    public const int ClientVersionFieldNumber = 6;

    /// <summary>Field number for the "application_instance_id" field.</summary>
    public const int ApplicationInstanceIdFieldNumber = 7;
}

/// <summary>
/// Number 3 is skipped here too, and the same rule applies. Changing any number breaks replies from
/// an unchanged server.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class ClientInfoResponse
{
    /// <summary>Field number for the "license" field.</summary>
    public const int LicenseFieldNumber = 1;

    /// <summary>Field number for the "token" field.</summary>
    public const int TokenFieldNumber = 2;

    /// <summary>Field number for the "server_version" field.</summary>
    public const int ServerVersionFieldNumber = 4;

    /// <summary>Field number for the "latest_client_version" field.</summary>
    public const int LatestClientVersionFieldNumber = 5;

    /// <summary>Field number for the "blobs" field.</summary>
    public const int BlobsFieldNumber = 6;

}

/// <summary>
/// The map's only field is number 3, not 1, and must match the peer.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class AssemblyKeysResponse
{
    /// <summary>Field number for the "assembly_key_by_name" field.</summary>
    public const int AssemblyKeyByNameFieldNumber = 3;
}
