/*
 * Wraps one string Id, rendered by ToString as the anonymous-object form "{ Id = ... }".
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ItemIdentifier
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return new { Id }.ToString();
        }
    }
}
