/*
 * Record holding one string Id that defaults to the empty Guid's text.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record RequestIdentity
{
    public string Id { get; set; } = Guid.Empty.ToString();
}
