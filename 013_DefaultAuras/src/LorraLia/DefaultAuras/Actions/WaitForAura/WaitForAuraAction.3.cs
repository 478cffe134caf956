/*
 * Blocks until the linked list evaluator reports active, and gives up once the configured timeout
 * has passed. VisitLoad restores the evaluator's properties and the timeout from a properties
 * model, and VisitSave writes them back. The action's IsActive only forwards the evaluator's
 * value, and change notifications are relayed to it. When the wait fails, execution throws an
 * exception whose message describes each evaluator whose aura did not match.
 */
using System;
using System.Linq;
using System.Threading;
using LorraLia.Shared;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using log4net;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Actions.WaitForAura
{
    internal sealed class WaitForAuraAction : AuraActionBase<WaitForAuraActionProperties>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WaitForAuraAction));

        private TimeSpan timeout;
        private readonly IAuraListStateEvaluator linkedAuras;
        private readonly string actionName;
        private readonly string actionDescription;

        public WaitForAuraAction(IAuraListStateEvaluator linkedAuras)
        {
            actionName = "Wait for Aura";
            actionDescription = "Waits for any aura to be visible. It uses same visibility conditions as in Condition action";
            this.linkedAuras = linkedAuras
                .WithContext(this)
                .AddTo(Anchors);

            // IsActive has no setter of its own, so this raises the action's IsActive change
            // whenever the evaluator's IsActive changes.
            this.RaiseWhenSourceValue(x => x.IsActive, linkedAuras, x => x.IsActive)
                .AddTo(Anchors);
            
            RaisePropertiesWhen(linkedAuras);
        }

        public IAuraListStateEvaluator LinkedAuras => linkedAuras;

        public bool IsActive => LinkedAuras.IsActive;

        [AuraProperty]
        public TimeSpan Timeout
        {
            get => timeout;
            set => RaiseAndSetIfChanged(ref timeout, value);
        }

        public override string ActionName => actionName;

        public override string ActionDescription => actionDescription;

        protected override void VisitLoad(WaitForAuraActionProperties model)
        {
            LinkedAuras.Properties = model.EvaluatorProperties;
            Timeout = model.Timeout;
        }

        protected override void VisitSave(WaitForAuraActionProperties model)
        {
            model.EvaluatorProperties = LinkedAuras.Properties;
            model.Timeout = timeout;
        }

        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            // For example, a timeout of 1.5 seconds is logged as 1500.0ms.
            Log.Debug($"Waiting for any element: {LinkedAuras.Evaluators.DumpToString()}, timeout {timeout.TotalMilliseconds:F1}ms");
            // Waits up to the timeout for the evaluator's IsActive to become true. Success ends
            // the action normally.
            if (LinkedAuras.TryWaitForValue(x => x.IsActive, x => x, timeout))
            {
                return;
            }
            
            // Describes only evaluators that have an aura and are not active. Each becomes text
            // such as "[Name] EvaluatorResponse: ✔ IsActive: ❌", the entries are joined with
            // semicolons, and any value other than true shows the cross.
            var auraIsMismatchedDescription = LinkedAuras.Evaluators
                .Where(x => x.Aura != null && x.IsActive == false)
                .Select(x => new
                {
                    Id = x.Aura!.Id,
                    TabName = x.Aura.Name,
                    IsActive = x.Aura.IsActive,
                    ExpectedIsActive = x.ExpectedIsActive,
                })
                .ToArray()
                .Select(x => $"[{x.TabName}] EvaluatorResponse: {(x.ExpectedIsActive == true ? "✔" : "❌")} IsActive: {(x.IsActive == true ? "✔" : "❌")}")
                .JoinStrings("; ");
            // The exception is thrown even when no evaluator qualifies, in which case its message
            // is empty.
            throw new Exception(auraIsMismatchedDescription);
        }

        public override string ToString()
        {
            return $"{base.ToString()}, Evaluators: {LinkedAuras.Evaluators.Select(x => x.Id).DumpToString()}";
        }
    }
}
