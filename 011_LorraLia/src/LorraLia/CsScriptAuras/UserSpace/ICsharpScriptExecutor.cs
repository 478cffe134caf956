/*
 * Contract for a script executor that produces a result of type T: Run starts execution under a
 * cancellation token, while the context, aura tree and variable APIs are init-only and fixed once
 * the executor is created.
 */
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.Scripting.Api;
using LorraLia.Shared.Model;

namespace LorraLia.CsScriptAuras.UserSpace
{
    public interface ICsharpScriptExecutor<T> : IDisposableReactiveObject
    {
        IFluentLog Log { get; }

        bool IsRunning { get; }

        IObservableList<string> ScriptLog { get; }

        Task<T> Run(CancellationToken cancellationToken);

        public IEyeContext Context { get; init; }

        public IAuraTreeScriptingApi AuraTree { get; init; }

        public IVariablesScriptingApi Variables { get; init; }
    }
}
