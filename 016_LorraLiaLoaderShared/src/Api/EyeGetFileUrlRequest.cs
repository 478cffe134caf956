
/*
 * Request record holding only the identifier of the file whose URL is asked for.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record EyeGetFileUrlRequest
    {
        public string Id { get; set; }
    }
}
