namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class ShareCreateRequest
    {
        /// <summary>
        /// Copy used by Clone.
        /// </summary>
        private ShareCreateRequest(ShareCreateRequest other)
        {
            username = other.username;
            clientVersion = other.clientVersion;
            content = other.content;
        }
    }
}
