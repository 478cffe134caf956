/*
 * RestEase client contract that posts a payload to create a share and posts a share id to fetch
 * its message.
 */
using System.Threading.Tasks;
using System;
using RestEase;

namespace LorraLia.Loader.Shared.Api
{
    public interface IShareApi
    {
        /// <summary>
        /// A null assembly version yields "Unknown".
        /// </summary>
        public static readonly string AssemblyVersion =
            typeof(IShareApi).Assembly.GetName().Version?.ToString() ?? "Unknown";
            
        [Post("api/share/new")]
        Task<RecordId> CreateShare([Body] ClientPayload request);

        [Post("api/share/{shareId}")]
        Task<UserMessage> GetShare([Path("shareId")] string shareId);
    }
}
