/*
 * Declares the share service's HTTP calls for RestEase to implement, and records the assembly
 * version as text once, before AssemblyVersion is first read.
 */
#pragma warning disable
using global::RestEase;
using System;
using System.Text;
using System.Threading.Tasks;

namespace LorraLia.Loader.Shared.Api
{
    public interface IShareApi
    {
        static readonly string? AssemblyVersion;

        static IShareApi()
        {
            // The assembly name may carry no version, so a null result is replaced by the text
            // from Strings.GetString(35006).
            System.Version? version = typeof(IShareApi).Assembly.GetName().Version;

            string? versionText = version?.ToString();
            if (versionText == null)
            {
                versionText = Strings.GetString(35006);
            }
            AssemblyVersion = versionText;
        }

        [PostAttribute("api/share/new")]
        public Task<ShareCreateResponse> CreateShare([BodyAttribute] ShareCreateRequest request);

        [PostAttribute("api/share/{shareId}")]
        public Task<SharedItem?> GetShare([PathAttribute("shareId")] string shareId);
    }
}
