/*
 * An aura action that holds user C# source, exposes its compile state, log and references through
 * a wrapped ActionScript, and runs the compiled script when the action fires. Most members forward
 * to scriptExecutor, so source code and script state live there rather than in this class.
 * VisitLoad and VisitSave copy the source code, log visibility and linked-aura references between
 * the action and its properties object.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript;

internal sealed partial class ExecuteScriptAction : AuraActionBase<ExecuteScriptActionProperties>, IUserScript
{
    /// <summary>
    /// Backing script holder: SourceCode, State, ScriptName, references and the compilation log are
    /// all read through it.
    /// </summary>
    private readonly ActionScript scriptExecutor;
    private readonly IAuraListStateEvaluator linkedAuras;
    private bool showScriptLog;
    private readonly string actionDescription;
    private readonly string actionName;

    public IAuraListStateEvaluator LinkedAuras => linkedAuras;

    public bool ShowScriptLog
    {
        get => showScriptLog;
        set => showScriptLog = value;
    }

    public ScriptRunner ScriptExecutor => scriptExecutor.ScriptExecutor;
    public ScriptState State => scriptExecutor.State;
    public string ActionName => actionName;
    public string ActionDescription => actionDescription;
    public string ScriptName => scriptExecutor.ScriptName;
    public ReadOnlyObservableCollection<IUserScript> ScriptReferences => scriptExecutor.ScriptReferences;
    
    public ReadOnlyObservableCollection<string> CompilationLog => scriptExecutor.CompilationLog;
    
    [AuraProperty]
    public string SourceCode
    {
        get => scriptExecutor.SourceCode;
        // Setting the source forwards straight into scriptExecutor, which is where VisitLoad's
        // assignment ends up too.
        set => scriptExecutor.SourceCode = value;
    }
    
    public string FullScriptCode => scriptExecutor.FullScriptCode;

    public void ResetScript()
    {
        scriptExecutor.WriteDebugLog();
    }

    /// <summary>
    /// Runs the compiled script; the returned task completes once the script ends or its own
    /// token is cancelled.
    /// </summary>
    protected override async Task ExecuteInternal(CancellationToken cancellationToken)
    {
        try
        {
            var executor = ScriptExecutor;
            // Refuses to start unless compiled (ReadyToRun); an overlapping run is refused by the executor.
            if (executor == null || scriptExecutor.State != ScriptState.ReadyToRun)
            {
                throw new ApplicationException("Script is not ready for execution");
            }

            IScriptExecutor scriptInstance = executor;
            // Waiting is bounded by the executor's own CancellationToken; if it fires first, Wait
            // throws OperationCanceledException. A failure inside the script comes out of Wait as
            // an AggregateException, so the message wrapped below is the aggregate's.
            executor.Execute().Wait(scriptInstance.CancellationToken);
            
            // Reached when the script finished but its token was cancelled by then; this is only
            // logged, not treated as a failure.
            if (scriptInstance.CancellationToken.IsCancellationRequested)
            {
                Log.Debug("Script execution was cancelled");
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation is logged and swallowed, so the action completes normally instead of
            // failing.
            Log.Debug($"Script forcibly cancelled");
        }
        catch (Exception ex)
        {
            // Every other failure, including the not-ready exception above, is rewrapped with an
            // "Execution error:" prefix and the original kept as inner exception.
            throw new ApplicationException($"Execution error: {ex.Message}",ex);
        }
    }

    protected override void VisitLoad(ExecuteScriptActionProperties props)
    {
        SourceCode = props.SourceCode;
        ShowScriptLog = props.ShowScriptLog;
        // A null ScriptReferences in stored properties is replaced by a fresh empty
        // AuraEvaluatorProperties, so LinkedAuras never gets null from here.
        LinkedAuras.Properties = props.ScriptReferences ?? new AuraEvaluatorProperties();
    }

    protected override void VisitSave(ExecuteScriptActionProperties properties)
    {
        properties.SourceCode = SourceCode;
        properties.ShowScriptLog = ShowScriptLog;
        properties.ScriptReferences = LinkedAuras.Properties;
    }
}
