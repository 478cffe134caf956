using System.Net;

namespace TordaLor.Squirrel.Updater
{
    internal sealed partial class CredentialedFileDownloader
    {
        /// <summary>
        /// A new client that answers authentication challenges with the credentials, when given.
        /// </summary>
        private WebClient GetWebClient()
        {
            return new WebClient
            {
                Credentials = credentials
            };
        }
    }
}
