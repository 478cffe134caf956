namespace LorraLia.Loader.Shared.Api
{
    public sealed record ItemIdentifier
    {
        public string Id { get; set; }
    }
}
