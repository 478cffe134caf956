using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TordaLor.Squirrel.Scaffolding
{
    internal static class FileSizeResolver
    {
        private static readonly HttpClient Client = new();

        /// <summary>
        /// The Content-Length the server reports for uri on a HEAD request; throws when it reports none.
        /// </summary>
        public static async Task<long> GetFileSize(Uri uri)
        {
            using var request = new HttpRequestMessage(HttpMethod.Head, uri);
            using var response = await Client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return response.Content.Headers.ContentLength ?? throw new InvalidOperationException($"No ContentLength for {uri}");
        }
    }
}
