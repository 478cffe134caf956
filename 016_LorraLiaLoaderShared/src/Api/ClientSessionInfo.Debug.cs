namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class ClientSessionInfo
    {
        /// <summary>
        /// Debug builds print the machine details too; release builds keep them out of logs.
        /// </summary>
#if DEBUG
        private static bool IsDebug => true;
#else
        private static bool IsDebug => false;
#endif
    }
}
