/*
 * Exposes a boolean user script as an aura trigger. The script's state, source, references and
 * compilation log are read through the wrapped executor. Loading a model copies source code, log
 * visibility, linked-aura settings and the evaluation period into the trigger. Each evaluation
 * runs the script synchronously and stores its boolean result as the trigger value. Evaluation
 * does nothing unless the script is ready to run, and cancellation is logged rather than rethrown.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Threading;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Triggers.ExecuteScript
{
    internal sealed class ExecuteScriptTrigger : AuraTriggerBase<ExecuteScriptTriggerProperties>, IScript, INotifyPropertyChanged
    {
        private readonly BoolScript scriptExecutor;
        private readonly IAuraListStateEvaluator linkedAuras;
        private bool showScriptLog;
        private readonly string triggerName;
        private readonly string triggerDescription;
        private TimeSpan evaluationPeriod;

        public IAuraListStateEvaluator LinkedAuras => linkedAuras;

        [AuraProperty]
        public bool ShowScriptLog
        {
            get => showScriptLog;
            set
            {
                // Setting the current value again raises no PropertyChanged.
                if (showScriptLog == value)
                {
                    return;
                }
                showScriptLog = value;
                RaisePropertyChanged(nameof(ShowScriptLog));
            }
        }

        public IScriptFunction<bool> ScriptExecutor => scriptExecutor.ScriptExecutor;

        public override string TriggerName => triggerName;
        public override string TriggerDescription => triggerDescription;
        [AuraProperty]
        public TimeSpan EvaluationPeriod => evaluationPeriod;

        public ScriptState State => scriptExecutor.State;
        public string ScriptName => scriptExecutor.ScriptName;
        public ReadOnlyObservableCollection<IScript> ScriptReferences => scriptExecutor.ScriptReferences;
        public ReadOnlyObservableCollection<string> CompilationLog => scriptExecutor.CompilationLog;
        [AuraProperty]
        public string SourceCode => scriptExecutor.SourceCode;
        public string FullScriptCode => scriptExecutor.FullScriptCode;

        public void ResetScript()
        {
            // Only asks the executor to log its state diagnostics.
            scriptExecutor.LogStateDiagnostics();
        }

        public void EvaluateScript()
        {
            try
            {
                var executor = ScriptExecutor;
                // A missing script function or any state other than ReadyToRun leaves TriggerValue
                // as it was.
                if (executor == null || scriptExecutor.State != ScriptState.ReadyToRun)
                {
                    return;
                }
                
                // Blocks the caller until the script completes; WaitAsync with the executor's
                // token turns a cancellation into an OperationCanceledException, which is caught
                // below.
                var scriptResult = executor.Execute().WaitAsync(executor.CancellationToken).GetAwaiter().GetResult();
                if (executor.CancellationToken.IsCancellationRequested)
                {
                    Log.Debug($"User script execution is cancelled");
                }
                
                // Still reached when cancellation is requested after the script has finished, so a
                // completed result is stored.
                TriggerValue = scriptResult;
            }
            catch (OperationCanceledException)
            {
                Log.Debug($"Trigger operation was cancelled");
            }
            catch (Exception ex)
            {
                // Other failures are wrapped with the script's message, and the original exception
                // is kept as the inner exception.
                throw new ApplicationException($"Failed to evaluate user script - {ex.Message}", ex);
            }
        }

        protected override void VisitLoad(ExecuteScriptTriggerProperties model)
        {
            scriptExecutor.SourceCode = model.SourceCode;
            ShowScriptLog = model.ShowScriptLog;
            // A null ScriptReferences falls back to new default properties, so LinkedAuras never
            // receives null.
            LinkedAuras.Properties = model.ScriptReferences ?? new AuraEvaluatorProperties();
            // Written to the field because EvaluationPeriod has no setter; no change notification
            // is raised.
            evaluationPeriod = model.EvaluationPeriod;
        }

        private void OnUserScriptEvaluation(long tick)
        {
            // The tick value is ignored, and each call runs a full evaluation.
            EvaluateScript();
        }
    }
}
