namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class LoaderResponse
    {
        /// <summary>
        /// Copy used by Clone; the key dictionary is shared, not copied, as in a record's copy.
        /// </summary>
        private LoaderResponse(LoaderResponse other)
        {
            serverVersion = other.serverVersion;
            license = other.license;
            token = other.token;
            assemblyKeyByName = other.assemblyKeyByName;
        }
    }
}
