/*
 * Wraps a single string identifier in a record for transport.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record EntityId
    {
        public string Id { get; set; }
    }
}
