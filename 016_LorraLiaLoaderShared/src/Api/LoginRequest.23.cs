/*
 * Holds what a client sends to log in: username, password hash, client version, optional IP,
 * machine and environment details, and a GUID for the application instance.
 */
using System;
using TordaLor.Scaffolding;

#pragma warning disable CS8669 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.

#nullable enable

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoginRequest
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }

        public string ClientVersion { get; set; }

        public string? UserIp { get; set; }

        public string? MachineName { get; set; }

        public string? EnvironmentInfo { get; set; }

        public Guid ApplicationInstanceId { get; set; }

        public override string ToString()
        {
            // The with-expression builds a copy for the dump, so the text shows *** while this
            // record keeps its real hash.
            return (this with { PasswordHash = "***" }).DumpToTextRaw();
        }
    }
}
