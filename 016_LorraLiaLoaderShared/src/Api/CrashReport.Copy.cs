namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class CrashReport
    {
        /// <summary>
        /// Copy used by Clone; every property is copied, so the clone equals the original.
        /// </summary>
        private CrashReport(CrashReport other)
        {
            Username = other.Username;
            ClientVersion = other.ClientVersion;
            Content = other.Content;
        }
    }
}
