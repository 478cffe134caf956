/*
 * Contract for running one aura script. It provides a log, a child Unity container, an async
 * getter for the script's API context and an async Run returning a typed result; both async calls
 * accept a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Scripting.Api;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Scripting
{
    public interface IAuraScriptRunner : IDisposableReactiveObject
    {
        IFluentLog Log { get; }
        IAuraScript Script { get; }
        IUnityContainer ChildContainer { get; }
        
        Task<IScriptingApiContext> GetOrCreateContext(CancellationToken cancellationToken = default);
        Task<TResult> Run<TResult>(CancellationToken cancellationToken = default);
    }
}
