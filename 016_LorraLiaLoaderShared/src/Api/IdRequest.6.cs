/*
 * Wraps one string Id; requests with equal Ids compare equal.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record IdRequest
    {
        public string Id { get; set; }
    }
}
