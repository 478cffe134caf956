/*
 * Wraps a single string identifier as a request payload.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record IdRequest
    {
        public string Id { get; set; } = default!;
    }
}
