/*
 * Runs a user-written C# script as an aura action, with the source code, compilation log and run
 * state all delegated to a ScriptHost. Source text arrives through the SourceCode property or
 * VisitLoad, and ResetScript asks the host to rebuild it. ExecuteInternal runs the host's executor
 * only when the state is Ready, blocks until it finishes, logs cancellation and wraps every other
 * failure.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript;

internal sealed class ExecuteScriptAction : AuraActionBase<ExecuteScriptActionProperties>, IScriptReference, INotifyPropertyChanged
{
    private readonly ScriptHost scriptTracker;
    private readonly IAuraListStateEvaluator linkedAuras;
    private bool showScriptLog;

    public IAuraListStateEvaluator LinkedAuras => linkedAuras;

    public bool ShowScriptLog
    {
        get => showScriptLog;
        private set => showScriptLog = value;
    }

    public ScriptRunner ScriptExecutor => scriptTracker.ScriptExecutor;
    public ScriptState State => scriptTracker.State;

    public override string ActionName { get; } = "Run C# Script";
    public override string ActionDescription { get; } = "Executes macros that are written in source code";

    public string ScriptName => scriptTracker.ScriptName;
    public ReadOnlyObservableCollection<IScriptReference> ScriptReferences => scriptTracker.ScriptReferences;

    public ReadOnlyObservableCollection<string> CompilationLog => scriptTracker.CompilationLog;

    [AuraProperty]
    public string SourceCode
    {
        get => scriptTracker.SourceCode;
        set
        {
            // An unchanged value skips both the host update and PropertyChanged; string.Equals
            // compares ordinally and treats two nulls as equal.
            if (!string.Equals(SourceCode, value))
            {
                scriptTracker.SourceCode = value;
                RaisePropertyChanged();
            }
        }
    }

    public string FullScriptCode => scriptTracker.FullScriptCode;

    public void ResetScript()
    {
        scriptTracker.BuildCode();
    }

    protected override void ExecuteInternal(CancellationToken cancellationToken)
    {
        try
        {
            var script = ScriptExecutor;
            // This ApplicationException is caught by the general handler below and rethrown with
            // the "Cannot initialize C# script: " prefix.
            if (script == null || State != ScriptState.Ready)
            {
                throw new ApplicationException("Cannot execute run #csharp action - code did not compile, see logs");
            }

            // Blocks the calling thread while waiting with the script's own token, so cancelling
            // that token ends the wait with OperationCanceledException.
            script.Execute().Wait(script.CancellationToken);

            // Reached when the task finished before the cancellation request interrupted the wait.
            if (script.CancellationToken.IsCancellationRequested)
            {
                Log.Debug("Script was cancelled");
            }
        }
        catch (OperationCanceledException)
        {
            Log.Debug("Cancellation requested");
        }
        catch (Exception ex)
        {
            // Task.Wait reports a faulting script as AggregateException, which lands here and is
            // wrapped.
            throw new ApplicationException("Cannot initialize C# script: " + ex.Message, ex);
        }
    }

    protected override void VisitLoad(ExecuteScriptActionProperties properties)
    {
        // Goes through the setter, so loaded text reaches the host and raises PropertyChanged only
        // when it differs.
        SourceCode = properties.SourceCode;
        ShowScriptLog = properties.ShowScriptLog;
        // Missing references become empty properties, so the evaluator never receives null.
        LinkedAuras.Properties = properties.ScriptReferences ?? new AuraEvaluatorProperties();
    }
}
