/*
 * Sealed record holding a settable user name and text content, compared by value.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UploadTextRequest 
    {
        public string UserName { get; set; }

        public string Content { get; set; }
    }
}
