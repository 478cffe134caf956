/*
 * Switches the loaded state of the auras picked by a linked list evaluator, loading, unloading or
 * toggling each one according to the stored action type. VisitLoad copies the evaluator's
 * properties and the action type in from a properties model, and VisitSave writes them back, so
 * saving after a load round-trips both. At run time the action takes a snapshot of the evaluator's
 * auras and changes all of them inside one shared-context pause.
 */
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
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

        private readonly IAuraListStateEvaluator linkedAuras;
        private readonly string actionName;
        private readonly string actionDescription;

        public LoadAuraAction(
            ISharedContext sharedContext, 
            IAuraListStateEvaluator linkedAuras,
            [Dependency("UiIdleScheduler")] IScheduler uiScheduler)
        {
            actionName = "Load/Unload Aura";
            actionDescription = "Enables/Disables target aura";
            this.sharedContext = sharedContext;
            this.uiScheduler = uiScheduler;
            this.linkedAuras = linkedAuras
                .WithContext(this)
                .AddTo(Anchors);

            RaisePropertiesWhen(linkedAuras);
        }

        public IAuraListStateEvaluator LinkedAuras => linkedAuras;

        [AuraProperty]
        public LoadAuraActionType ActionType
        {
            get => actionType;
            set => RaiseAndSetIfChanged(ref actionType, value);
        }

        public override string ActionName => actionName;

        public override string ActionDescription => actionDescription;

        protected override void VisitLoad(LoadAuraActionProperties model)
        {
            LinkedAuras.Properties = model.EvaluatorProperties;
            // Goes through the property setter, so a loaded value that differs from the current
            // one raises a change notification. VisitSave reads the backing field directly.
            ActionType = model.ActionType;
        }

        protected override void VisitSave(LoadAuraActionProperties model)
        {
            model.EvaluatorProperties = LinkedAuras.Properties;
            model.ActionType = actionType;
        }

        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            // Materialised once so that the logged count and the loop below work on the same set
            // of auras.
            var auras = LinkedAuras.Auras.ToArray();
            Log.Debug($"Trying to load {actionType} of elements: {auras.Length}\n{auras.Select(x => $"{x}").ToStringTable()}");
            // The pause lasts for the whole loop. The using block releases it even if setting
            // IsLoaded throws part-way through.
            using (sharedContext.Pause())
            {
                foreach (var aura in auras)
                {
                    // An ActionType value that matches no case leaves the aura as it is.
                    switch (actionType)
                    {
                        case LoadAuraActionType.Load:
                            // Already loaded auras are skipped without logging, so a second Load
                            // run changes nothing.
                            if (aura.IsLoaded)
                            {
                                continue;
                            }

                            Log.Debug($"Loading element: {aura}...");
                            aura.IsLoaded = true;
                            break;
                        case LoadAuraActionType.Unload:
                            // Unloaded auras are skipped, which mirrors the Load case.
                            if (!aura.IsLoaded)
                            {
                                continue;
                            }

                            Log.Debug($"Unloading element: {aura}...");
                            aura.IsLoaded = false;
                            break;
                        // Toggle flips every aura whatever its state. With one loaded and one
                        // unloaded aura, a single run leaves the first unloaded and the second
                        // loaded.
                        case LoadAuraActionType.Toggle:
                            Log.Debug($"Toggling element: {aura}...");
                            aura.IsLoaded = !aura.IsLoaded;
                            break;
                    }
                }
            }
        }
        
        public override string ToString()
        {
            // Appends the ids of the evaluator's entries to the base description.
            return $"{base.ToString()}, Evaluators: {LinkedAuras.Evaluators.Select(x => x.Id).DumpToString()}";
        }
    }
}
