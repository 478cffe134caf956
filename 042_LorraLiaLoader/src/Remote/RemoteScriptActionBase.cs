/*
 * Base class implementing IRemoteScriptAction, with LatestResponse as a plain auto-property.
 */
using TordaLor.Scaffolding;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Loader.Remote
{
    public abstract class RemoteScriptActionBase : DisposableReactiveObject, IRemoteScriptAction
    {
        public LoaderResponse LatestResponse { get; set; }
    }
}
