/*
 * Holds an action sequence until a linked evaluator reports its auras in their expected states,
 * and fails if a timeout passes first. The constructor binds the evaluator and forwards its
 * IsActive changes as this action's own IsActive notifications. VisitLoad and VisitSave copy the
 * evaluator settings and the timeout. On timeout, ExecuteInternal throws a message that lists each
 * aura whose state is wrong.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Actions.WaitForAura
{
    internal sealed class WaitForAuraAction : AuraActionBase<WaitForAuraActionProperties>, IWaitForAuraAction
    {
        private static readonly IFluentLog Log = typeof(WaitForAuraAction).PrepareLogger();

        private TimeSpan timeout;

        public WaitForAuraAction(
            IAuraListStateEvaluator linkedAuras)
        {
            LinkedAuras = linkedAuras.InheritContext(this).AddTo(Anchors);
            // This action's IsActive is derived from the evaluator's value, so listeners are told
            // to re-read it each time the evaluator's IsActive changes.
            linkedAuras.WhenAnyProperty(x => x.IsActive).Subscribe(_ => RaisePropertyChanged(nameof(IsActive))).AddTo(Anchors);
            RaisePropertiesWhen(linkedAuras);
        }

        public IAuraListStateEvaluator LinkedAuras { get; }

        /// <summary>
        /// Only an exact true counts as active, and any other value gives false.
        /// </summary>
        public bool IsActive => LinkedAuras.IsActive == true;

        [AuraProperty]
        public TimeSpan Timeout
        {
            get => timeout;
            set => RaiseAndSetIfChanged(ref timeout, value);
        }

        public string ActionName { get; } = "Wait For Aura";

        public string ActionDescription { get; } =
            "Holds execution until a set of Auras became ready. Roughly equivalent to Block And Wait + Minimize To Tray + ActivateWindow, but also supports waiting for external Auras";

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

        protected override Task ExecuteInternal(CancellationToken cancellationToken)
        {
            // The F0 format rounds the timeout to whole milliseconds, so 1.5 seconds is logged as
            // "1500ms".
            Log.Debug($"[WaitForAura] Holding execution until evaluator becomes ready(or about {timeout.TotalMilliseconds:F0}ms):\n {LinkedAuras.Evaluators.DumpToString()}");
            // Returns false only when the timeout runs out before the evaluator reports active;
            // cancelling the token ends the wait with an OperationCanceledException.
            if (LinkedAuras.TryWaitForValue(x => x.IsActive, state => state == true, timeout, cancellationToken))
            {
                return Task.CompletedTask;
            }

            // Only evaluators with a non-null aura whose IsActive differs from ExpectedIsActive
            // are listed. An aura with Id 3 and Name X, expected active but currently inactive,
            // reads "3 X: Should be Active, is Inactive". If every aura matches by the time this
            // runs, the message is empty.
            throw new Exception(LinkedAuras.AuraEvaluators.Items
                .Where(x => x.Aura != null && x.Aura.IsActive != x.ExpectedIsActive)
                .Select(x => new {TabName = x.Aura.Id, x.Aura.Name, x.Aura.IsActive, x.ExpectedIsActive})
                .ToArray()
                .Select(x => $"{x.TabName} {x.Name}: {(x.ExpectedIsActive == true ? "Should be Active" : "Should be Inactive")}, is {(x.IsActive == true ? "Active" : "Inactive")}")
                .JoinStrings(", ")
            );
        }

        public override string ToString()
        {
            // Adds the ItemId of each linked evaluator to the base description.
            return $"{base.ToString()}, {LinkedAuras.Evaluators.Items.Select(x => x.ItemId).DumpToString()}";
        }
    }
}
