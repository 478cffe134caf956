namespace LorraLia.Loader.Shared.Api;

public sealed record IdentifierRequest
{
    public string Id { get; set; }
}
