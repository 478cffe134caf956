/*
 * Blocks execution until the linked auras reach the state their evaluators expect, and fails once
 * a timeout passes. The injected list evaluator is bound to this action. IsActive reads through to
 * that evaluator, and its change notifications are forwarded. VisitLoad and VisitSave copy the
 * evaluator properties and Timeout to and from WaitForAuraActionProperties. ExecuteInternal waits
 * on the evaluator and throws with a per-aura report if the expected state is not reached in time.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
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

        public WaitForAuraAction(IAuraListStateEvaluator linkedAuras)
        {
            ActionName = "WaitForAura";
            ActionDescription = "Waits untils aura(s) are active";
            
            LinkedAuras = linkedAuras.WithContext(this).AddTo(Anchors);
            // Changes of the evaluator's IsActive are raised as changes of this action's IsActive,
            // whose getter reads through to the evaluator.
            this.RaiseWhenSourceValue(x => x.IsActive, linkedAuras, x => x.IsActive).AddTo(Anchors);
            RaisePropertiesWhen(linkedAuras);
        }

        public IAuraListStateEvaluator LinkedAuras { get; }
        
        public bool IsActive => LinkedAuras.IsActive;

        [AuraProperty]
        public TimeSpan Timeout
        {
            get => timeout;
            set => RaiseAndSetIfChanged(ref timeout, value);
        }

        public override string ActionName { get; }
        public override string ActionDescription { get; }

        protected override void VisitLoad(WaitForAuraActionProperties properties)
        {
            LinkedAuras.Properties = properties.EvaluatorProperties;
            Timeout = properties.Timeout;
        }

        protected override void VisitSave(WaitForAuraActionProperties properties)
        {
            properties.EvaluatorProperties = LinkedAuras.Properties;
            properties.Timeout = timeout;
        }

        protected override void ExecuteInternal()
        {
            Log.Debug($"Waiting for state:\nState evaluators {LinkedAuras.Evaluators.DumpToString()}\nTimeout: {timeout.TotalMilliseconds} ms");
            // The wait watches the evaluator's IsActive and succeeds once it becomes true, since
            // the predicate x => x accepts only true. It gives up after timeout and then returns
            // false.
            var reachExpectedState = LinkedAuras.TryWaitForValue(x => x.IsActive, x => x, timeout);
            if (!reachExpectedState)
            {
                // The message lists only evaluators that have an aura and are themselves inactive,
                // one entry each, joined together, such as "name expected: active, actual:
                // inactive". An ExpectedIsActive or IsActive that is false or null prints as
                // inactive, because only true prints as active.
                throw new Exception(LinkedAuras.Evaluators
                    .Where(x => x.Aura != null && !x.IsActive)
                    .Select(x => new { x.Aura.Id, TabName = ((LorraLia.Shared.ICanSetName) x.Aura).Name, x.Aura.IsActive, x.ExpectedIsActive })
                    .ToArray()
                    .Select(x => x.TabName + " expected: " + (x.ExpectedIsActive == true ? "active" : "inactive") + ", actual: " + (x.IsActive == true ? "active" : "inactive"))
                    .JoinStrings());
            }
        }

        public override string ToString()
        {
            // Appends the ids of the linked evaluators to the base description, the same way
            // LoadAuraAction does.
            return base.ToString() + $"Evaluators: {LinkedAuras.Evaluators.Select(x => x.Id).DumpToString()}";
        }
    }
}
