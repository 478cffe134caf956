using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Shared;
using ReactiveUI;

namespace LorraLia.CsScriptAuras.Scripting.UserSpace;

/// <summary>
/// Construction, arguments and the output log of the script executor; the script-facing helpers are
/// in ScriptExecutorBase.cs.
/// </summary>
public abstract partial class ScriptExecutorBase : IDictionary<string, object>
{
    protected ScriptExecutorBase()
    {
        log = GetType().PrepareLogger();
        outputLog = log;
        clockLazy = new Lazy<IClock>(GetClock);
        // Output is recomputed whenever Output raises PropertyChanged, which WriteToLog and LogClear
        // do by hand after changing the buffer.
        outputHelper = this.WhenAnyProperty(x => x.Output).Select(GetActualOutput).ToProperty(this, x => x.Output).AddTo(Anchors);
        // Cancellation and the closing log line run when Anchors is disposed.
        Disposable.Create(AbortScriptExecution).AddTo(Anchors);
    }

    public void SetArgs(ScriptExecutorArgs args)
    {
        Container = args.Container;
        SharedContext = args.SharedContext;
        // An aura hands its runtime context (triggers, actions, overlays) through its model.
        AuraContext = args.AuraContext as IAuraContext ?? (args.AuraContext as IAura)?.Model;
    }

    public void WriteToLog(string message)
    {
        // Each line is prefixed with the clock's current time, e.g. "<time>: message".
        outputLogBuffer.PushBack($"{Clock.Now}: {message}");
        RaisePropertyChanged(nameof(Output));
    }

    public bool Remove(string key)
    {
        return AuraVariables.Variables.TryRemove(key, out _);
    }

    /// <summary>
    /// The variables of the script's aura: the aura context when it holds variables.
    /// </summary>
    private IHasVariables AuraVariables => GetVariables(AuraContext);

    private static IHasVariables GetVariables(object context)
    {
        return context as IHasVariables ?? throw new NotSupportedException($"{context} holds no variables");
    }
}
