using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Actions.ExecuteAura;

/// <summary>
/// Step that runs the on-enter actions of the linked auras Times times (at least once): all of
/// them in order, or one picked at random with the Random strategy.
/// </summary>
internal sealed class ExecuteAuraActionViewModel : AuraActionBase<ExecuteAuraActionProperties>, IExecuteAuraAction
{
    private int times;
    private ExecuteAuraStrategy strategy;

    public ExecuteAuraActionViewModel(IAuraListStateEvaluator linkedAuras)
    {
        LinkedAuras = linkedAuras.InheritContext(this).AddTo(Anchors);
        RaisePropertiesWhen(linkedAuras);
    }

    public IAuraListStateEvaluator LinkedAuras { get; }

    [AuraProperty]
    public int Times
    {
        get => times;
        set => RaiseAndSetIfChanged(ref times, value);
    }

    [AuraProperty]
    public ExecuteAuraStrategy Strategy
    {
        get => strategy;
        set => RaiseAndSetIfChanged(ref strategy, value);
    }

    protected override void VisitLoad(ExecuteAuraActionProperties properties)
    {
        base.VisitLoad(properties);
        LinkedAuras.Properties = properties.EvaluatorProperties;
        Times = properties.Times;
        Strategy = properties.Strategy;
    }

    protected override void VisitSave(ExecuteAuraActionProperties properties)
    {
        base.VisitSave(properties);
        properties.EvaluatorProperties = LinkedAuras.Properties;
        properties.Times = times;
        properties.Strategy = strategy;
    }

    protected override async Task ExecuteInternal(CancellationToken cancellationToken)
    {
        var actions = LinkedAuras.AurasById.Items
            .SelectMany(x => x.Model?.OnEnterActions ?? Enumerable.Empty<IAuraAction>())
            .ToArray();
        if (actions.Length == 0)
        {
            return;
        }

        for (var run = 0; run < Math.Max(1, times); run++)
        {
            var toRun = strategy == ExecuteAuraStrategy.Random ? new[] { actions[Random.Shared.Next(actions.Length)] } : actions;
            foreach (var action in toRun)
            {
                cancellationToken.ThrowIfCancellationRequested();
                await action.ExecuteAsync(cancellationToken);
            }
        }
    }
}
