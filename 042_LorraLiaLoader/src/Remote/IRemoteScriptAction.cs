using TordaLor.Scaffolding;
using Api = LorraLia.Loader.Api;

namespace LorraLia.Loader.Remote
{
    /// <summary>
    /// Remote action that exposes the latest loader response.
    /// </summary>
    public interface IRemoteScriptAction : IDisposableReactiveObject
    {
        Api.LoaderResponse LatestResponse { get; set; }
    }
}
