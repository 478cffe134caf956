/*
 * Provides a trigger whose boolean TriggerValue comes from running a user-supplied condition
 * script. Source code, compile state, logs and referenced scripts are read from and written to the
 * one ConditionScript in scriptReference. This class adds only the evaluation period, the
 * log-visibility flag and the linked-aura evaluator. VisitLoad and VisitSave copy these values to
 * and from an ExecuteScriptTriggerProperties object, and OnNextTimerTick runs the script
 * synchronously.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;
using Prism.Commands;

namespace LorraLia.CsScriptAuras.Triggers.ExecuteScript
{
    internal sealed class ExecuteScriptTrigger : AuraTriggerBase<ExecuteScriptTriggerProperties>, IScriptReference, INotifyPropertyChanged
    {
        private readonly ConditionScript scriptReference;
        private TimeSpan evaluationPeriod;
        private bool showScriptLog;

        private IFluentLog Log { get; }

        public IAuraListStateEvaluator LinkedAuras { get; }

        [AuraProperty]
        public bool ShowScriptLog
        {
            get => showScriptLog;
            set => RaiseAndSetIfChanged(ref showScriptLog, value);
        }

        public IScriptExecutor<bool> ScriptExecutor => scriptReference.ScriptExecutor;

        public override string TriggerName { get; }
        public override string TriggerDescription { get; }
        

        [AuraProperty]
        public TimeSpan EvaluationPeriod
        {
            get => evaluationPeriod;
            set => RaiseAndSetIfChanged(ref evaluationPeriod, value);
        }
        

        public ScriptState State => scriptReference.State;
        public string ScriptName => scriptReference.ScriptName;
        public ReadOnlyObservableCollection<IScriptReference> ScriptReferences => scriptReference.ScriptReferences;

        public ReadOnlyObservableCollection<string> CompilationLog => scriptReference.CompilationLog;

        /// <summary>
        /// Keeps no copy of its own: reads and writes go straight to the condition script.
        /// </summary>
        [AuraProperty]
        public string SourceCode
        {
            get => scriptReference.SourceCode;
            set => scriptReference.SourceCode = value;
        }

        public string FullScriptCode => scriptReference.FullScriptCode;
        
        public void RunScript()
        {
            // The compiled-state check is inside the try, so its ApplicationException is caught
            // below and rethrown with the "Failed to execute" prefix.
            try
            {
                var executor = ScriptExecutor;
                if (executor == null || State != ScriptState.Compiled)
                {
                    throw new ApplicationException("Script was not compiled correctly or have not been executed at least once");
                }

                // GetAwaiter().GetResult() blocks the calling thread until the script finishes and
                // rethrows its exception directly rather than as an AggregateException.
                var result = executor.Execute().GetAwaiter().GetResult();
                // A result returned after cancellation was requested is still logged and then
                // assigned to TriggerValue.
                if (executor.CancellationToken.IsCancellationRequested)
                {
                    Log.Debug("Trigger evaluation cancelled upon request");
                }
                TriggerValue = result;
            }
            catch (OperationCanceledException)
            {
                // When cancellation surfaces as an exception, TriggerValue keeps its previous
                // value.
                Log.Debug("Operation was cancelled by request");
            }
            catch (Exception e)
            {
                throw new ApplicationException("Failed to execute script trigger evaluator: " + e.Message, e);
            }
        }

        protected override void VisitLoad(ExecuteScriptTriggerProperties properties)
        {
            SourceCode = properties.SourceCode;
            ShowScriptLog = properties.ShowScriptLog;
            // A saved configuration without script references gets a new, empty evaluator
            // configuration instead of null.
            LinkedAuras.Properties = properties.ScriptReferences ?? new AuraEvaluatorProperties();
            EvaluationPeriod = properties.EvaluationPeriod;
        }

        protected override void VisitSave(ExecuteScriptTriggerProperties properties)
        {
            properties.SourceCode = SourceCode;
            // Reads the backing field, which holds the same value as ShowScriptLog.
            properties.ShowScriptLog = showScriptLog;
            properties.ScriptReferences = LinkedAuras.Properties;
            properties.EvaluationPeriod = EvaluationPeriod;
        }

        /// <summary>
        /// The tick count is ignored: every tick does a full, blocking script run, and failures
        /// reach the caller as ApplicationException.
        /// </summary>
        private void OnNextTimerTick(long timerTicks)
        {
            RunScript();
        }
    }
}
