/*
 * Identifies one item by its string Id alone.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record ItemReference
{
    public string Id { get; set; }
}
