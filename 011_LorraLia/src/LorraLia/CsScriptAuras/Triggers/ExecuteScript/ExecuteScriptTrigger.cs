/*
 * Wraps a ConditionScript helper as an aura trigger whose value is the bool a user script returns.
 * Source code, state, compilation log and executor are forwarded to the helper, while the log
 * flag, evaluation period and linked auras are held by the trigger. VisitLoad and VisitSave move
 * those four values to and from the properties object. EvaluateScript runs the script and hands
 * the result to OnTrigger, and EvaluateScriptOnTimer calls it with the tick argument ignored.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Triggers.ExecuteScript
{
    internal sealed partial class ExecuteScriptTrigger : LegacyAuraTriggerBase<ExecuteScriptTriggerProperties>, IUserScript
    {
        private readonly ConditionScript scriptHelper;
        private readonly IAuraListStateEvaluator linkedAuras;

        private bool showScriptLog;
        private readonly string name;
        private readonly string description;
        private TimeSpan evaluationPeriod;

        public IAuraListStateEvaluator LinkedAuras => linkedAuras;

        [AuraProperty]
        public bool ShowScriptLog
        {
            get => showScriptLog;
            set => showScriptLog = value;
        }

        public IScriptFunction<bool> ScriptExecutor => scriptHelper.ScriptExecutor;

        public string TriggerName => name;

        public string TriggerDescription => description;

        [AuraProperty]
        public TimeSpan EvaluationPeriod
        {
            get => evaluationPeriod;
            set => evaluationPeriod = value;
        }

        public ScriptState State => scriptHelper.State;

        public string ScriptName => scriptHelper.ScriptName;

        public ReadOnlyObservableCollection<IUserScript> ScriptReferences => scriptHelper.ScriptReferences;

        public ReadOnlyObservableCollection<string> CompilationLog => scriptHelper.CompilationLog;

        [AuraProperty]
        public string SourceCode
        {
            // Reads and writes go straight to the helper, so the trigger keeps no copy of the
            // source.
            get => scriptHelper.SourceCode;
            set => scriptHelper.SourceCode = value;
        }

        public string FullScriptCode => scriptHelper.FullScriptCode;

        public void RefreshScript()
        {
            // Only writes the helper's debug log; nothing here recompiles or re-runs the script.
            scriptHelper.WriteDebugLog();
        }

        /// <summary>
        /// Runs the compiled script and pushes its bool result as the trigger value; does nothing
        /// until the script is ready.
        /// </summary>
        public void EvaluateScript()
        {
            try
            {
                var executor = ScriptExecutor;
                // With no executor or a script that is not ReadyToRun, the trigger value keeps its
                // previous value.
                if (executor == null || State != ScriptState.ReadyToRun)
                {
                    return;
                }

                // Blocks the calling thread until the script finishes; a cancelled token makes
                // WaitAsync throw OperationCanceledException, which the first catch handles.
                var result = executor.Execute().WaitAsync(executor.CancellationToken).GetAwaiter().GetResult();
                // If cancellation is requested only after the result has arrived, this message is
                // skipped but OnTrigger below still receives the result.
                if (!executor.CancellationToken.IsCancellationRequested)
                {
                    Log.Debug("Script execution finished successfully");
                }

                OnTrigger(result);
            }
            catch (OperationCanceledException)
            {
                // An interrupted run leaves the trigger value unchanged.
                Log.Debug("Script execution was interrupted");
            }
            catch (Exception e)
            {
                // Any other failure is rethrown with the original exception kept as the inner
                // exception and its message copied into the new text.
                throw new ApplicationException($"Failed to execute script, message: {e.Message}", e);
            }
        }

        protected override void VisitLoad(ExecuteScriptTriggerProperties properties)
        {
            SourceCode = properties.SourceCode;
            ShowScriptLog = properties.ShowScriptLog;

            // A null ScriptReferences is replaced with a new AuraEvaluatorProperties, so loading
            // never assigns null to the linked auras.
            LinkedAuras.Properties = properties.ScriptReferences ?? new AuraEvaluatorProperties();
            EvaluationPeriod = properties.EvaluationPeriod;
        }

        protected override void VisitSave(ExecuteScriptTriggerProperties properties)
        {
            properties.SourceCode = SourceCode;
            properties.ShowScriptLog = ShowScriptLog;
            properties.ScriptReferences = LinkedAuras.Properties;
            properties.EvaluationPeriod = EvaluationPeriod;
        }

        /// <summary>
        /// The long argument is discarded; only the call to EvaluateScript matters.
        /// </summary>
        private void EvaluateScriptOnTimer(long _)
        {
            EvaluateScript();
        }
    }
}
