/*
 * Loads, unloads or toggles every aura that a linked list evaluator yields when the action
 * executes, choosing the change by a saved action type. The evaluator is bound to this action
 * through WithContext and added to Anchors, so it shares the action's lifetime. VisitLoad and
 * VisitSave copy the evaluator properties and action type between this action and a properties
 * object. Execution takes a snapshot of the aura list first, then changes the auras while the
 * shared context is paused.
 */
using System.Linq;
using System.Reactive.Concurrency;
using LorraLia.Shared;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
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
        private readonly IAuraListStateEvaluator linkedAuras;

        public LoadAuraAction(
            ISharedContext sharedContext,
            [NotNull] IAuraListStateEvaluator linkedAuras,
            [Dependency("UiIdleScheduler")] IScheduler uiScheduler)
        {
            ActionName = "Load / Unload Auras";
            ActionDescription = "Load or unload selected auras";
            
            this.sharedContext = sharedContext;
            this.uiScheduler = uiScheduler;
            this.linkedAuras = linkedAuras.WithContext(this).AddTo(Anchors);
            
            RaisePropertiesWhen(linkedAuras);
        }

        public IAuraListStateEvaluator LinkedAuras => linkedAuras;

        [AuraProperty]
        [UsedImplicitly]
        public LoadAuraActionType ActionType
        {
            get => actionType;
            set => RaiseAndSetIfChanged(ref actionType, value);
        }

        public override string ActionName { get; }

        public override string ActionDescription { get; }

        protected override void VisitLoad(LoadAuraActionProperties props)
        {
            LinkedAuras.Properties = props.EvaluatorProperties;
            ActionType = props.ActionType;
        }

        protected override void VisitSave(LoadAuraActionProperties props)
        {
            props.EvaluatorProperties = LinkedAuras.Properties;
            props.ActionType = ActionType;
        }

        protected override void ExecuteInternal()
        {
            // The snapshot keeps the logged count and the loop on the same set, even if setting
            // IsLoaded changes what the evaluator yields.
            var auras = LinkedAuras.Auras.ToArray();
            Log.Debug($"Changing Auras state in search list: {actionType}, auras found: {auras.Length}, list: {auras.Select(x => x.ToString()).ToStringTable()}");
            // A using declaration holds the pause until the method returns, including when it
            // throws, so the state changes happen inside one pause.
            using var pause = sharedContext.Pause();
            foreach (var aura in auras)
            {
                switch (actionType)
                {
                    case LoadAuraActionType.Load:
                        // Load and Unload skip auras already in the target state; with three auras
                        // and one loaded, Load sets and logs only two.
                        if (aura.IsLoaded)
                        {
                            continue;
                        }

                        Log.Debug($"Loading aura: {aura}");
                        aura.IsLoaded = true;
                        break;
                    case LoadAuraActionType.Unload:
                        if (!aura.IsLoaded)
                        {
                            continue;
                        }

                        Log.Debug($"Unloading aura: {aura}");
                        aura.IsLoaded = false;
                        break;
                    // Toggle flips every aura whatever its state; any action type value without a
                    // case changes nothing.
                    case LoadAuraActionType.Toggle:
                        Log.Debug($"Toggling aura: {aura}");
                        aura.IsLoaded = !aura.IsLoaded;
                        break;
                }
            }
        }

        public override string ToString()
        {
            // The evaluator ids are added so the log output shows which evaluators feed this
            // action.
            return base.ToString() + " WITH EVALUATORS: " + LinkedAuras.Evaluators.Select(x => x.Id).DumpToString();
        }
    }
}
