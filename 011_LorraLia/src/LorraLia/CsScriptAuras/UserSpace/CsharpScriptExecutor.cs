/*
 * Base for user C# scripts run by auras: Unity injects the aura context, aura tree and variable
 * APIs and a clock, and the logger is tagged with the aura id. Run stores the caller's token
 * before it calls the subclass's RunInternal. Sleep waits on that token's wait handle, so a script
 * that is sleeping wakes as soon as its run is cancelled.
 */
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Scripting.Api;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.CsScriptAuras.UserSpace;

public abstract class CsharpScriptExecutor<T> : DisposableReactiveObjectWithLogger, ICsharpScriptExecutor<T>
{
    [Dependency] public IEyeContext Context { get; init; }

    [Dependency] public IAuraTreeScriptingApi AuraTree { get; init; }

    [Dependency] public IVariablesScriptingApi Variables { get; init; }

    [Dependency] public IClock Clock { get; init; }

    /// <summary>
    /// Null-propagated, so FolderContext is null when no context has been injected.
    /// </summary>
    public IFolderContext FolderContext => AuraContext?.Folder;

    public IAuraContext AuraContext => Context;

    protected override IFluentLog PrepareLogger()
    {
        // The suffix is "#CS;Aura:" followed by the aura id; with no context, nothing follows the
        // colon.
        return base.PrepareLogger().WithSuffix($"#CS;Aura:{AuraContext?.Id}");
    }

    public void Sleep(TimeSpan timeout)
    {
        Log.Debug(() => $"Sleeping for {timeout.TotalMilliseconds}ms");
        // Zero and negative durations return at once; WaitOne treats -1 ms as an infinite wait and
        // throws for other negative values.
        if (timeout.TotalMilliseconds <= 0)
        {
            Log.Debug(() => $"Sleep canceled because of negative timeout: {timeout.TotalMilliseconds}");
            return;
        }
        // WaitOne returns early on cancellation, and its result is dropped, so the caller cannot
        // tell a full sleep from an interrupted one.
        CancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(int timeoutInMs)
    {
        Sleep(TimeSpan.FromMilliseconds(timeoutInMs));
    }

    public bool IsRunning { get; }
        
    public IObservableList<string> ScriptLog { get; }

    /// <summary>
    /// Set from the token passed to Run, so Sleep wakes early when the run is cancelled.
    /// </summary>
    public CancellationToken CancellationToken { get; private set; }

    public virtual Task<T> Run(CancellationToken cancellationToken)
    {
        // Set before RunInternal starts so that Sleep calls from the script see this run's token;
        // a later Run replaces it.
        CancellationToken = cancellationToken;
        return RunInternal(cancellationToken);
    }

    /// <summary>
    /// Explicit implementation maps the interface's Log to the inherited logger.
    /// </summary>
    TordaLor.Logging.IFluentLog ICsharpScriptExecutor<T>.Log => Log;

    protected abstract Task<T> RunInternal(CancellationToken cancellationToken);
}
