/*
 * A mutable record that wraps a single string Id and compares by value.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ItemReference
    {
        public string Id { get; set; }
    }
}
