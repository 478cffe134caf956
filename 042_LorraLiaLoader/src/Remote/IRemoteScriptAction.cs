/*
 * Disposable reactive object exposing the latest LoaderResponse, readable and settable.
 */
using TordaLor.Scaffolding;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Loader.Remote
{
    public interface IRemoteScriptAction : IDisposableReactiveObject
    {
        LoaderResponse LatestResponse { get; set; }
    }
}
