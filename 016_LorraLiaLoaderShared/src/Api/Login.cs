/*
 * Defines the login exchange: the request sends the user's name and password hash together with
 * client, address, machine, environment and instance details, and the response returns the server
 * version, license text, a token and a map of names to keys.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoginRequest
    {
        public string Username { get; set; } = default!;

        public string PasswordHash { get; set; } = default!;

        public string ClientVersion { get; set; } = default!;

        public string UserIp { get; set; } = default!;

        public string MachineName { get; set; } = default!;

        public string EnvironmentInfo { get; set; } = default!;

        public System.Guid ApplicationInstanceId { get; set; } = default!;
    }
    
    public sealed record LoginResponse
    {
        public System.Version ServerVersion { get; set; } = default!;

        public string License { get; set; } = default!;

        public string Token { get; set; } = default!;
        
        /// <summary>
        /// Unlike the other members this has no initializer, so it stays null unless the sender
        /// sets it.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
