/*
 * Holds data for a login reply (license, token, server and latest client version strings, and a
 * string list) and a version request carrying the client's version.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace LorraLia.Loader.Api
{
    public sealed partial class LoginResponse
    {
        /// <summary>
        /// These strings start empty rather than null.
        /// </summary>
        public string License { get; set; } = "";

        public string Token { get; set; } = "";

        public string ServerVersion { get; set; } = "";

        public string LatestClientVersion { get; set; } = "";

        /// <summary>
        /// Getter-only, so callers add to or clear this list rather than replacing it.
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
