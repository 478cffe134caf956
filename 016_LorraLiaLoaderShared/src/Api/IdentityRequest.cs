namespace LorraLia.Loader.Shared.Api
{
    public sealed record IdentityRequest
    {
        /// <summary>
        /// An identifier string; no format is enforced here.
        /// </summary>
        public string Id { get; set; }
    }
}
