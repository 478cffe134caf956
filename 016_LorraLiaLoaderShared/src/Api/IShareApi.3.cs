using RestEase;
using System.Threading.Tasks;

namespace LorraLia.Loader.Shared.Api
{
    public interface IShareApi
    {
        /// <summary>
        /// Falls back to the fixed string when the assembly carries no version, so this is never
        /// null.
        /// </summary>
        public static readonly string AssemblyVersion = typeof(IShareApi).Assembly.GetName().Version?.ToString() ?? "5.4.2329.125";

        [Post("api/share/new")]
        Task<ShareCreatedResponse> CreateShare([Body] ShareRequest request);
        
        /// <summary>
        /// The shareId is placed into the URL path, taken from the Id returned by CreateShare.
        /// </summary>
        [Post("api/share/{shareId}")]
        Task<SharedItem> GetShare([Path] string shareId);
    }
}
