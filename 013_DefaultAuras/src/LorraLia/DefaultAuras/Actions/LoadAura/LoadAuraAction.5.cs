/*
 * Sets the loaded state of a configurable set of auras when the action executes. The constructor
 * binds the injected list evaluator to this action. VisitLoad and VisitSave copy the evaluator's
 * properties and the chosen ActionType to and from the stored LoadAuraActionProperties.
 * ExecuteInternal takes the evaluator's current auras and, while holding a pause obtained from the
 * shared context, loads, unloads or toggles each one according to ActionType.
 */
using System.Linq;
using System.Reactive.Concurrency;
using LorraLia.Shared.Modularity;
using LorraLia.Shared;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using log4net;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.DefaultAuras.Actions.LoadAura
{
    internal sealed class LoadAuraAction : AuraActionBase<LoadAuraActionProperties>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LoadAuraAction));

        private readonly ISharedContext sharedContext;
        private readonly IScheduler uiScheduler;
        
        private LoadAuraActionType actionType;
        
        public LoadAuraAction(
            ISharedContext sharedContext,
            IAuraListStateEvaluator linkedAuras,
            [Dependency("UiIdleScheduler")] IScheduler uiScheduler)
        {
            ActionName = "LoadAura";
            ActionDescription = "Load or Unload EyeAura";

            this.sharedContext = sharedContext;
            this.uiScheduler = uiScheduler;

            // The evaluator bound to this action is kept in Anchors together with the action's
            // other subscriptions, and the next call ties this action's property notifications to
            // the evaluator.
            LinkedAuras = linkedAuras.WithContext(this).AddTo(Anchors);
            RaisePropertiesWhen(linkedAuras);
        }

        public IAuraListStateEvaluator LinkedAuras { get; }

        [AuraProperty]
        public LoadAuraActionType ActionType
        {
            get => actionType;
            // Assigning the value the field already holds raises no change notification.
            set => RaiseAndSetIfChanged(ref actionType, value);
        }
        
        public override string ActionName { get; }
        
        public override string ActionDescription { get; }

        protected override void VisitLoad(LoadAuraActionProperties properties)
        {
            LinkedAuras.Properties = properties.EvaluatorProperties;
            ActionType = properties.ActionType;
        }

        protected override void VisitSave(LoadAuraActionProperties properties)
        {
            properties.EvaluatorProperties = LinkedAuras.Properties;
            properties.ActionType = actionType;
        }

        protected override void ExecuteInternal()
        {
            // ToArray takes a single snapshot, so the count in the log and the auras the loop
            // changes are the same set.
            var auras = LinkedAuras.Auras.ToArray();
            Log.Debug($"Changing load state of target auras {actionType}, TotalAurasProvided: {auras.Length}, data: {auras.Select(x => x.ToString()).ToStringTable("Aura")}");
            // The pause stays open for the whole loop and is disposed only when the method
            // returns, after every aura has been handled.
            using var pause = sharedContext.Pause();
            foreach (var aura in auras)
            {
                // The switch has no default branch, so an ActionType outside these three cases
                // leaves every aura unchanged.
                switch (actionType)
                {
                    // Load and Unload skip auras that are already in the target state, without
                    // logging or assigning. For example, Load over three auras that are already
                    // loaded sets nothing. Toggle always flips, so running it twice restores each
                    // aura's original state.
                    case LoadAuraActionType.Load:
                        if (aura.IsLoaded)
                        {
                            continue;
                        }

                        Log.Debug($"Loading aura {aura}");
                        aura.IsLoaded = true;
                        break;
                    case LoadAuraActionType.Unload:
                        if (!aura.IsLoaded)
                        {
                            continue;
                        }

                        Log.Debug($"Unloading aura {aura}");
                        aura.IsLoaded = false;
                        break;
                    case LoadAuraActionType.Toggle:
                        Log.Debug($"Toggling aura {aura}");
                        aura.IsLoaded = !aura.IsLoaded;
                        break;
                }
            }
        }
        public override string ToString()
        {
            // Appends the ids of the linked evaluators to the base description, which helps when
            // reading logs.
            return base.ToString() + $"Evaluators: {LinkedAuras.Evaluators.Select(x => x.Id).DumpToString()}";
        }
    }
}
