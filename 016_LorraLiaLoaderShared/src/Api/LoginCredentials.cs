namespace LorraLia.Loader.Shared.Api
{
    using System;

    [Serializable]
    public sealed record LoginCredentials
    {
        public string Username { get; set; }
        /// <summary>
        /// The same hash form as LoginRequest.PasswordHash.
        /// </summary>
        public string PasswordHash { get; set; }
    }
}
