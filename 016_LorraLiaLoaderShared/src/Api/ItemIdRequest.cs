/*
 * Request body carrying a single item identifier as a string.
 */
using PropertyChanged;

namespace LorraLia.Loader.Shared.Api
{

    [DoNotNotify]
    public sealed record ItemIdRequest
    {
        public string Id { get; set; }
    }
}
