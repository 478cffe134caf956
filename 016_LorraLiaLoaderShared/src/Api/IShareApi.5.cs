/*
 * RestEase client contract that posts share reports to create or update shares, and exposes the
 * assembly version.
 */
using System;
using System.Threading.Tasks;
using RestEase;

namespace LorraLia.Loader.Shared.Api;

public interface IShareApi
{
    /// <summary>
    /// Falls back to a fixed string when the assembly has no version.
    /// </summary>
    public static readonly string Version = typeof(IShareApi).Assembly.GetName().Version?.ToString() ?? "1.1.1309.0";

    [Post("api/share/new")]
    Task<IdRequest> CreateShare([Body] ClientReport request);
    
    /// <summary>
    /// Sends only the id in the route, with no request body.
    /// </summary>
    [Post("api/share/{shareId}")]
    Task<UserMessage> UpdateShare([Path("shareId")] string request);
}
