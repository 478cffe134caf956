/*
 * Sets or flips the loaded state of every aura picked by a linked list evaluator. The constructor
 * binds the evaluator to this action's context. VisitLoad and VisitSave copy the evaluator
 * settings and the chosen mode to and from the persisted properties object. ExecuteInternal takes
 * a snapshot of the auras, changes them while shared services are paused, and finishes
 * synchronously.
 */
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.DefaultAuras.Actions.LoadAura
{
    internal sealed class LoadAuraAction : AuraActionBase<LoadAuraActionProperties>, ILoadAuraAction
    {
        private static readonly IFluentLog Log = typeof(LoadAuraAction).PrepareLogger();

        private readonly IEyeSharedServices sharedContext;
        private readonly IScheduler uiScheduler;
        private LoadAuraActionType actionType;

        public LoadAuraAction(
            IEyeSharedServices sharedContext,
            IAuraListStateEvaluator linkedAuras,
            [Dependency("UiIdleScheduler")] IScheduler uiScheduler)
        {
            this.sharedContext = sharedContext;
            this.uiScheduler = uiScheduler;
            // The evaluator takes this action as its context and is added to Anchors with the
            // action's other held resources.
            LinkedAuras = linkedAuras.InheritContext(this).AddTo(Anchors);
            RaisePropertiesWhen(linkedAuras);
        }

        public IAuraListStateEvaluator LinkedAuras { get; }

        [AuraProperty]
        public LoadAuraActionType ActionType
        {
            get => actionType;
            set => RaiseAndSetIfChanged(ref actionType, value);
        }

        public string ActionName { get; } = "Load Aura";

        public string ActionDescription { get; } =
            "Loads specified Auras. To access external Auras, use EvaluatorProperties";

        protected override void VisitLoad(LoadAuraActionProperties properties)
        {
            // Restoring the evaluator's own settings decides which auras AurasById will hold when
            // the action runs.
            LinkedAuras.Properties = properties.EvaluatorProperties;
            ActionType = properties.ActionType;
        }

        protected override void VisitSave(LoadAuraActionProperties properties)
        {
            properties.EvaluatorProperties = LinkedAuras.Properties;
            properties.ActionType = actionType;
        }

        protected override Task ExecuteInternal(CancellationToken cancellationToken)
        {
            // Taking an array snapshot means the log line and the loop below see the same set of
            // auras, whatever happens to the live list afterwards.
            var auras = LinkedAuras.AurasById.Items.ToArray();
            Log.Debug($"[LoadAura] Executing '{actionType}' action on Auras(Count = {auras.Length}):\n {auras.Select(x => x.ToString()).JoinStrings("\n")}");
            // The pause covers the whole loop, and the using block releases it even if setting
            // IsLoaded throws part way through.
            using (sharedContext.Pause())
            {
                foreach (var aura in auras)
                {
                    // A mode outside these three cases leaves every aura untouched.
                    switch (actionType)
                    {
                        case LoadAuraActionType.Load:
                            // Auras that are already loaded are skipped, so they get no redundant
                            // assignment and no log entry.
                            if (aura.IsLoaded)
                            {
                                continue;
                            }
                            Log.Debug($"[LoadAura] Loading aura {aura}...");
                            aura.IsLoaded = true;
                            continue;
                        case LoadAuraActionType.Unload:
                            if (aura.IsLoaded == false)
                            {
                                continue;
                            }
                            Log.Debug($"[LoadAura] Unloading aura {aura}...");
                            aura.IsLoaded = false;
                            continue;
                        // Each aura is flipped on its own, so a pair that is loaded and unloaded
                        // becomes unloaded and loaded.
                        case LoadAuraActionType.Toggle:
                            Log.Debug($"[LoadAura] Unloading aura {aura}...");
                            aura.IsLoaded = !aura.IsLoaded;
                            continue;
                    }
                }
            }

            // All the work above runs synchronously, so the returned task is already complete.
            return Task.CompletedTask;
        }

        public override string ToString()
        {
            // Adds the ItemId of each linked evaluator to the base description.
            return $"{base.ToString()}, {LinkedAuras.Evaluators.Items.Select(x => x.ItemId).DumpToString()}";
        }
    }
}
