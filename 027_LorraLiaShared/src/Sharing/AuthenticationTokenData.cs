/*
 * Carries authentication token data in a data-contract record: the token, the server version,
 * per-assembly keys, code blobs, and sublicense lease, share and summary states, plus a Version
 * number for config versioning.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TordaLor.Modularity;

namespace LorraLia.Shared.Sharing;

[DataContract]
public sealed record AuthenticationTokenData : IPoeEyeConfigVersioned
{
    [DataMember]
    public Version? ServerVersion { get; set; }

    [DataMember]
    public string Token { get; set; }
    
    /// <summary>
    /// EmitDefaultValue false leaves a null License out of the serialized output.
    /// </summary>
    [Obsolete("Backward compatibility with LicenseResponse and older code blobs, always empty")]
    [DataMember(EmitDefaultValue = false)]
    public string License { get; set; }

    /// <summary>
    /// Collections default to empty rather than null on construction; record equality compares them
    /// by reference, not by contents.
    /// </summary>
    [DataMember]
    public IDictionary<string, string> AssemblyKeyByName { get; set; } = new Dictionary<string, string>();

    [DataMember]
    public IReadOnlyList<string> CodeBlobs { get; set; } = Array.Empty<string>();

    [DataMember]
    public IReadOnlyList<AuthenticationTokenSublicenseLeaseState> SublicenseLeaseStates { get; set; } = Array.Empty<AuthenticationTokenSublicenseLeaseState>();

    [DataMember]
    public IReadOnlyList<AuthenticationTokenSublicenseShareState> SublicenseShareStates { get; set; } = Array.Empty<AuthenticationTokenSublicenseShareState>();

    [DataMember]
    public IReadOnlyList<AuthenticationTokenSublicenseSummary> SublicenseSummaries { get; set; } = Array.Empty<AuthenticationTokenSublicenseSummary>();
    
    [DataMember]
    public int Version { get; set; } = 1;
}
