using System;
using RestEase;
using System.Reflection;
using System.Threading.Tasks;
using System.Net.Http;

#pragma warning disable
namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// API of LorraLia loader server
    /// </summary>
    public interface IShareApi
    {
        /// <summary>
        /// Read once from this library's own assembly, so it reports the library version rather
        /// than the version of the calling program. For example, AssemblyVersion 1.2.3366.0 gives
        /// the text "1.2.3366.0".
        /// </summary>
        public static readonly System.Version AssemblyVersion = typeof(IShareApi).Assembly.GetName().Version;
        /// <summary>
        /// The fixed text is used only when the assembly carries no version, so callers always get
        /// a non-null string.
        /// </summary>
        public static readonly string AssemblyVersionText = AssemblyVersion?.ToString() ?? "8.8.3.8";
        /// <summary>
        /// Creates new share
        /// </summary>
        [Post("api/share/new")]
        Task<ShareCreatedResult> CreateShare([Body] ShareRequest body);
        /// <summary>
        /// Gets info by share id
        /// </summary>
        [Post("api/share/{shareId}")]
        Task<SharedContent> GetShare([Path("shareId")] string shareId);
        /// <summary>
        /// uploads user file
        /// </summary>
        [Post("api/share/uploadFile")]
        Task<Response<UploadResult>> UploadFile([Body] HttpContent body);
    }
}
#pragma warning restore
