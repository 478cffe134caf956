/*
 * Record wrapping a single string identifier exchanged through the API.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record EntityId
{
    public string Id { get; set; }
}
