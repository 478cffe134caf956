/*
 * Runs a compiled boolean script as an aura trigger and stores its result in TriggerValue. Source
 * code, compilation state, log, script name and references all come from scriptFunctionFactory, so
 * this class mostly forwards to it. VisitLoad copies saved properties in, and its source
 * assignment passes straight into the factory. EvaluateScript then runs the script synchronously,
 * but only once the factory reports ReadyToRun.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Threading;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace LorraLia.CsScriptAuras.Triggers.ExecuteScript
{
    internal class ExecuteScriptTrigger : AuraTriggerBase<ExecuteScriptTriggerProperties>, IScriptReference
    {
        /// <summary>
        /// Owns the script source and its compiled executor; ResetScript and SourceCode both go
        /// through it.
        /// </summary>
        private readonly IScriptFunctionFactory scriptFunctionFactory;
        private readonly IAuraListStateEvaluator auraListStateEvaluator;
            
        private bool showScriptLog;
        private readonly string triggerName;
        private readonly string triggerDescription;
        private TimeSpan evaluationPeriod;
        
        public IAuraListStateEvaluator LinkedAuras => auraListStateEvaluator;

        [AuraProperty]
        public bool ShowScriptLog
        {
            get => showScriptLog;
            set => showScriptLog = value;
        }

        public IScriptFunction<bool> ScriptExecutor => scriptFunctionFactory.ScriptExecutor;

        public override string TriggerName => triggerName;

        public override string TriggerDescription => triggerDescription;

        [AuraProperty]
        public TimeSpan EvaluationPeriod
        {
            get => evaluationPeriod;
            set => evaluationPeriod = value;
        }

        public ScriptState State => scriptFunctionFactory.State;

        public string ScriptName => scriptFunctionFactory.ScriptName;

        public ReadOnlyObservableCollection<IScriptReference> ScriptReferences => scriptFunctionFactory.ScriptReferences;

        public ReadOnlyObservableCollection<string> CompilationLog => scriptFunctionFactory.CompilationLog;
        
        [AuraProperty]
        public string SourceCode
        {
            get => scriptFunctionFactory.SourceCode;
            set => scriptFunctionFactory.SourceCode = value;
        }
        
        public string FullScriptCode => scriptFunctionFactory.FullScriptCode;

        public void ResetScript()
        {
            scriptFunctionFactory.Rebuild();
        }

        public void EvaluateScript()
        {
            try
            {
                var executor = ScriptExecutor;
                // A missing executor or any state other than ReadyToRun skips the run and leaves
                // TriggerValue unchanged.
                if (executor == null || State != ScriptState.ReadyToRun)
                {
                    return;
                }

                // Blocks the calling thread until the script finishes or the executor token is
                // cancelled; cancellation is caught below.
                var result = executor.Execute().WaitAsync(executor.CancellationToken).GetAwaiter().GetResult();
                // Reached only when the wait returned a result, so a cancel arriving after
                // completion is logged but the result is still stored.
                if (executor.CancellationToken.IsCancellationRequested)
                {
                    Log.Debug("OperationIsCancelled while executing script");
                }

                TriggerValue = result;
            }
            catch (OperationCanceledException)
            {   
                // Cancellation is swallowed, and TriggerValue keeps its previous value.
                Log.Debug($"OperationIsCancelled");
            }
            catch (Exception ex)
            {
                // Other failures are wrapped, keeping their message and holding the original as
                // the inner exception.
                throw new ApplicationException($"Failed to execute CSScript function: {ex.Message}", ex);
            }
        }

        protected override void VisitLoad(ExecuteScriptTriggerProperties x)
        {
            SourceCode = x.SourceCode;
            ShowScriptLog = x.ShowScriptLog;

            // A missing reference set is replaced by empty properties so the linked evaluator
            // always gets an object.
            LinkedAuras.Properties = x.ScriptReferences ?? new AuraEvaluatorProperties();
            EvaluationPeriod = x.EvaluationPeriod;
        }

        /// <summary>
        /// The long argument is ignored; each call is one evaluation.
        /// </summary>
        private void RestartScriptExecutor(long x)
        {
            EvaluateScript();
        }
    }
}
