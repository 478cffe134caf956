/*
 * Waits until a list of linked aura conditions all report active, and fails with an exception if
 * that does not happen within a configurable timeout. The constructor binds the evaluator list to
 * this action and forwards its IsActive and property change notifications, so the UI sees them as
 * this action's own. VisitLoad and VisitSave copy the evaluator settings and the timeout to and
 * from the persisted properties object. ExecuteInternal blocks on the evaluator until its IsActive
 * turns true.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PropertyBinder;

namespace LorraLia.DefaultAuras.Actions.WaitForAura
{
    internal sealed class WaitForAuraAction : AuraActionBase<WaitForAuraActionProperties>
    {
        private static readonly IFluentLog Log = typeof(WaitForAuraAction).PrepareLogger();

        private TimeSpan timeout;
        private readonly IAuraListStateEvaluator linkedAuras;
        private readonly string actionName;
        private readonly string actionDescription;

        public WaitForAuraAction(IAuraListStateEvaluator linkedAuras)
        {
            actionName = "Wait for condition";
            actionDescription = "Performs wait while given conditions are satisfied (or not satisfied)";

            // The evaluator gets this action as its context and is added to Anchors, so its
            // lifetime ends when this action's anchors are disposed.
            this.linkedAuras = linkedAuras.WithContext(this).AddTo(Anchors);
            // IsActive has no backing field and only reads the evaluator, so a change notification
            // for it has to be raised whenever the evaluator's IsActive changes.
            this.RaiseWhenSourceValue(x => x.IsActive, linkedAuras, x => x.IsActive)
                .AddTo(Anchors);
            
            this.RaisePropertiesWhen<AuraEvaluatorProperties>(linkedAuras);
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

        protected override void VisitLoad(WaitForAuraActionProperties properties)
        {
            LinkedAuras.Properties = properties.EvaluatorProperties;
            Timeout = properties.Timeout;
        }

        protected override void VisitSave(WaitForAuraActionProperties properties)
        {
            properties.EvaluatorProperties = LinkedAuras.Properties;
            // Reads the backing field directly, which holds the same value the Timeout getter
            // returns.
            properties.Timeout = timeout;
        }

        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            Log.Debug($"Waiting for {linkedAuras.Evaluators.DumpToString()}, timeout: {timeout.TotalMilliseconds}");
            // The selector takes IsActive and the predicate x => x accepts only true, so this
            // returns false if the evaluator is still inactive when the timeout runs out.
            var waitResult = LinkedAuras.TryWaitForValue(x => x.IsActive, x => x, timeout);
            if (!waitResult)
            {
                // The message lists only evaluators that have an aura and are still inactive, for
                // example "Tab1 - expectedIsActive: True, isActive: False"; a null flag prints as
                // False because each flag is compared with true.
                throw new Exception(
                    linkedAuras.Evaluators.Where(x => x.Aura != null && x.IsActive == false)
                        .Select(x => new { Id = x.Aura.Id, TabName = x.Aura.Name, IsActive = x.Aura.IsActive, ExpectedIsActive = x.ExpectedIsActive })
                        .ToArray()
                        .Select(x => $"{x.TabName} - expectedIsActive: {x.ExpectedIsActive == true}, isActive: {x.IsActive == true}")
                        .JoinStrings(", "));
            }
        }

        public override string ToString()
        {
            // Adds the evaluator ids to the base description for log output.
            return base.ToString() + $", Evaluators: {linkedAuras.Evaluators.Select(x => x.Id).DumpToString()}";
        }
    }
}
