using TordaLor.Scaffolding;
using Api = LorraLia.Loader.Api;

namespace LorraLia.Loader.Remote
{
    /// <summary>
    /// Base for remote actions that keep the latest loader response.
    /// </summary>
    public abstract class RemoteScriptActionBase : DisposableReactiveObject, IRemoteScriptAction
    {
        public Api.LoaderResponse LatestResponse { get; set; }
    }
}
