/*
 * Changes the loaded state of a set of auras chosen by a list evaluator, using one of three modes:
 * load, unload or toggle. The evaluator's properties and the chosen mode are written to a
 * properties object in VisitSave and read back in VisitLoad, so the action's configuration
 * round-trips. On execution the target auras are snapshotted, and then each one's IsLoaded flag is
 * set while the shared context is paused.
 */
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using LorraLia.Shared;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace LorraLia.DefaultAuras.Actions.LoadAura;

internal sealed class LoadAuraAction : AuraActionBase<LoadAuraActionProperties>
{
    private static readonly IFluentLog Log = typeof(LoadAuraAction).PrepareLogger();
    private readonly IAuraListStateEvaluator linkedAuras;
    private readonly ISharedContext sharedContext;
    private readonly IScheduler uiScheduler;
    private LoadAuraActionType actionType;

    private readonly string actionName = nameof(LoadAuraAction);
    private readonly string actionDescription = "Load/unload Auras";

    public LoadAuraAction(
        ISharedContext sharedContext,
        IAuraListStateEvaluator linkedAuras,
        [Dependency("UiIdleScheduler")] IScheduler uiScheduler)
    {
        this.sharedContext = sharedContext;
        this.uiScheduler = uiScheduler;

        // The evaluator is bound to this action as its context and registered in Anchors, which
        // ties its disposal to the action.
        this.linkedAuras = linkedAuras
            .WithContext(this)
            .AddTo(Anchors);

        this.RaisePropertiesWhen(linkedAuras);
    }

    public IAuraListStateEvaluator LinkedAuras => linkedAuras;

    [AuraProperty]
    public LoadAuraActionType ActionType
    {
        get => actionType;
        set => this.RaiseAndSetIfChanged(ref actionType, value);
    }

    public override string ActionName => actionName;

    public override string ActionDescription => actionDescription;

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

    protected override void ExecuteInternal(CancellationToken cancellationToken)
    {
        // Copying to an array fixes the set of targets before any IsLoaded change is made, and it
        // supplies the count for the log line.
        var affectedAuras = LinkedAuras.Auras.ToArray();
        Log.Debug($"Executing action {actionType} targets {affectedAuras.Length} auras: {affectedAuras.Select(x => x.ToString()).ToStringTable()}");

        // The pause handle is held until the method returns, so every state change below happens
        // while the shared context is paused.
        using var _ = sharedContext.Pause();
        foreach (var linkedAura in affectedAuras)
        {
            switch (actionType)
            {
                // Load and Unload skip auras that are already in the target state, so those auras
                // get no log entry and no assignment, while Toggle flips every aura. For example,
                // with three auras of which two are loaded, Unload changes two and skips one, and
                // Toggle leaves one loaded.
                case LoadAuraActionType.Load:
                    if (linkedAura.IsLoaded)
                    {
                        continue;
                    }

                    Log.Debug($"Loading Aura {linkedAura}");
                    linkedAura.IsLoaded = true;
                    break;
                case LoadAuraActionType.Unload:
                    if (!linkedAura.IsLoaded)
                    {
                        continue;
                    }

                    Log.Debug($"Unloading Aura {linkedAura}");
                    linkedAura.IsLoaded = false;
                    break;
                case LoadAuraActionType.Toggle:
                    Log.Debug($"Toggling Aura {linkedAura}");
                    linkedAura.IsLoaded = !linkedAura.IsLoaded;
                    break;
            }
        }
    }

    public override string ToString()
    {
        // Lists the ids of the evaluator's entries after the base description.
        return $"{base.ToString()}, linked auras: {linkedAuras.Evaluators.Select(x => x.Id).DumpToString()}";
    }
}
