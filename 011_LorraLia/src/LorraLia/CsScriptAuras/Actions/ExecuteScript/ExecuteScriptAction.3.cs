/*
 * Runs a compiled C# script as an aura action, forwarding script state, name, references, logs and
 * source text to the shared CompiledScript object held in parent. VisitLoad copies saved settings
 * into the action: source code goes through the SourceCode setter into parent, log visibility is
 * kept locally, and linked aura settings go to the evaluator. ExecuteInternal runs the script only
 * when parent reports Idle, and blocks until the run ends or the runner's own cancellation token
 * fires.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using DynamicData;
using DynamicData.Binding;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.CsScriptAuras.Services;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;
using PropertyBinder;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
    internal sealed class ExecuteScriptAction : AuraActionBase<ExecuteScriptActionProperties>, IScript, INotifyPropertyChanged
    {
        private readonly CompiledScript parent;
        private readonly IAuraListStateEvaluator linkedAuras;
        private bool showScriptLog;

        public IAuraListStateEvaluator LinkedAuras => linkedAuras;

        public bool ShowScriptLog
        {
            get => showScriptLog;
            set
            {
                // Equal values return early, so PropertyChanged is raised only on a real change.
                if (showScriptLog == value)
                {
                    return;
                }

                showScriptLog = value;
                RaisePropertyChanged(nameof(ShowScriptLog));
            }
        }

        public ScriptRunner ScriptExecutor => parent.ScriptExecutor;

        public ScriptState State => parent.State;

        public override string ActionName { get; }
        public override string ActionDescription { get; }

        public string ScriptName => parent.ScriptName;

        public ReadOnlyObservableCollection<IScript> ScriptReferences => parent.ScriptReferences;

        public ReadOnlyObservableCollection<string> CompilationLog => parent.CompilationLog;

        [AuraProperty]
        public string SourceCode
        {
            get => parent.SourceCode;
            set
            {
                // Compares ordinally against parent's current text; an identical string leaves
                // parent untouched and raises no event.
                if (string.Equals(SourceCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                parent.SourceCode = value;
                RaisePropertyChanged(nameof(SourceCode));
            }
        }

        public string FullScriptCode => parent.FullScriptCode;
        public void ResetScript()
        {
            // Delegates to parent, asking it to log diagnostics for its current state.
            parent.LogStateDiagnostics();
        }

        protected override void ExecuteInternal(CancellationToken token)
        {
            try
            {
                var scriptExecutor = ScriptExecutor;
                if (scriptExecutor == null)
                {
                    throw new ApplicationException("ExecuteScript slot was not properly initialized");
                }

                // Any state other than Idle is reported as the same initialization error instead
                // of running.
                switch (parent.State)
                {
                    case ScriptState.Idle:
                        // The wait uses the runner's token rather than the token argument, so
                        // cancelling that token raises OperationCanceledException, which is
                        // handled below.
                        scriptExecutor.Execute().Wait(((IScriptExecutor)scriptExecutor).CancellationToken);
                        break;
                    default:
                        throw new ApplicationException("ExecuteScript slot was not properly initialized");
                }

                if (((IScriptExecutor)scriptExecutor).CancellationToken.IsCancellationRequested)
                {
                    Log.Debug("Cancel requested on script");
                }
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Cancellation requested by the user");
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Failed to execute script, error: " + ex.Message, ex);
            }
        }

        protected override void VisitLoad(ExecuteScriptActionProperties ownerProperties)
        {
            SourceCode = ownerProperties.SourceCode;
            ShowScriptLog = ownerProperties.ShowScriptLog;
            // A null reference set is replaced with new default properties so the evaluator always
            // receives an object.
            LinkedAuras.Properties = ownerProperties.ScriptReferences ?? new AuraEvaluatorProperties();
        }
    }
}
