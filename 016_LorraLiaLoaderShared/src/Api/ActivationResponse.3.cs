/*
 * Record holding an activation reply: the server's version, the license and token strings, and a
 * string-to-string map keyed by assembly name.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.Collections;
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ActivationResponse : IEquatable<ActivationResponse>
    {
        public Version ServerVersion { get; set; } = default!;
        
        public string License { get; set; } = default!;
        public string Token { get; set; } = default!;
        
        public IDictionary<string, string> AssemblyKeyByName { get; set; } = default!;
    }
}
