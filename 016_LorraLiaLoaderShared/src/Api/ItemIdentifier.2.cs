namespace LorraLia.Loader.Shared.Api
{
    public sealed record ItemIdentifier
    {
        /// <summary>
        /// The identifier is a plain string, so it is compared by value in record equality.
        /// </summary>
        public string Id { get; set; }
    }
}
