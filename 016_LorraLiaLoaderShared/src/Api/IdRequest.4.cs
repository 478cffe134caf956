/*
 * Wraps a single string identifier as a request record with settable properties.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record IdRequest
{
    public string Id { get; set; }
}
