/*
 * An aura action that, when executed, loads, unloads or toggles the auras chosen by a linked aura
 * list evaluator. The evaluator is bound to this action with WithContext and added to Anchors.
 * VisitLoad and VisitSave copy the evaluator's properties and the action type to and from the
 * stored properties. Execution takes a snapshot of the evaluator's current auras and sets each
 * aura's IsLoaded while the shared context is paused.
 */
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.DefaultAuras.Actions.LoadAura
{
    internal sealed class LoadAuraAction : AuraActionBase<LoadAuraActionProperties>
    {
        private static readonly TordaLor.Logging.IFluentLog Log = typeof(LoadAuraAction).PrepareLogger();

        private readonly ISharedContext context;
        private readonly IScheduler uiScheduler;
        private LoadAuraActionType actionType;

        public LoadAuraAction(
            ISharedContext context,
            IAuraListStateEvaluator linkedAuras,
            [Dependency("UiIdleScheduler")] IScheduler uiScheduler)
            : base()
        {
            ActionName = "Load/unload aura";
            ActionDescription = "Loads/unloads the aura";

            this.context = context;
            this.uiScheduler = uiScheduler;
            LinkedAuras = linkedAuras.WithContext(this).AddTo(Anchors);

            this.RaisePropertiesWhen(linkedAuras);
        }
        
        public IAuraListStateEvaluator LinkedAuras { get; }

        [AuraProperty]
        public LoadAuraActionType ActionType
        {
            get => actionType;
            // RaiseAndSetIfChanged stores the new value and raises a change notification only when
            // the value differs from the current one.
            set => RaiseAndSetIfChanged(ref actionType, value);
        }

        public override string ActionName { get; }
        public override string ActionDescription { get; }

        protected override void VisitLoad(LoadAuraActionProperties source)
        {
            LinkedAuras.Properties = source.EvaluatorProperties;
            ActionType = source.ActionType;
        }

        protected override void VisitSave(LoadAuraActionProperties target)
        {
            target.EvaluatorProperties = LinkedAuras.Properties;
            target.ActionType = actionType;
        }

        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            // ToArray takes the set of auras once, so the logged count and the loop below both use
            // the same fixed list.
            var linkedAuras = LinkedAuras.Auras.ToArray();
            Log.Debug($"[{actionType}] Executing, found {linkedAuras.Length} linked auras:\r\n{linkedAuras.Select(x => x.ToString()).ToStringTable("\t - ")}");
            // The pause lasts for the whole loop and is released by the using declaration when the
            // method returns or throws.
            using var rollbackPause = context.Pause();
            foreach (var linkedAura in linkedAuras)
            {
                switch (actionType)
                {
                    // Auras already in the target state are skipped, so they are neither logged
                    // nor set again. Toggle has no such guard: it flips every aura, so a loaded
                    // aura becomes unloaded.
                    case LoadAuraActionType.Load when linkedAura.IsLoaded:
                        continue;
                    case LoadAuraActionType.Load:
                        Log.Debug($"Loading {linkedAura}");
                        linkedAura.IsLoaded = true;
                        break;
                    case LoadAuraActionType.Unload when linkedAura.IsLoaded == false:
                        continue;
                    case LoadAuraActionType.Unload:
                        Log.Debug($"Unloading {linkedAura}");
                        linkedAura.IsLoaded = false;
                        break;
                    case LoadAuraActionType.Toggle:
                        Log.Debug($"Toggling {linkedAura}");
                        linkedAura.IsLoaded = !linkedAura.IsLoaded;
                        break;
                    // Any other ActionType value leaves the aura unchanged.
                    default: continue;
                }
            }
        }

        public override string ToString()
        {
            // Appends the ids of the evaluator's evaluators to the base description.
            return $"{base.ToString()}, Evaluators: {LinkedAuras.Evaluators.Select(x => x.Id).DumpToString()}";
        }
    }
}
