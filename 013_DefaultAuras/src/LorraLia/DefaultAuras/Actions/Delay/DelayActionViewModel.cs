using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Actions;
using TordaLor;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.DefaultAuras.Actions.Delay;

/// <summary>
/// Step that holds the running sequence for DelaySelector's period: the fixed Delay, or a random
/// period between Delay and MaxDelay while RandomizeDelay is on.
/// </summary>
internal sealed class DelayActionViewModel : AuraActionBase<DelayActionProperties>, IDelayAction
{
    private readonly IRandomNumberGenerator randomNumberGenerator;

    // IRandomPeriodSelector exposes UpperValue and RandomizeValue read-only, so the upper bound
    // and the randomize flag of the stored properties are kept here.
    private TimeSpan maxDelay;
    private bool randomizeDelay;

    public DelayActionViewModel(
        IRandomPeriodSelector delaySelector,
        IRandomNumberGenerator randomNumberGenerator)
    {
        this.randomNumberGenerator = randomNumberGenerator;
        DelaySelector = delaySelector;
        RaisePropertiesWhen(delaySelector.WhenAnyProperty(x => x.LowerValue));
    }

    public IRandomPeriodSelector DelaySelector { get; }

    protected override void VisitLoad(DelayActionProperties properties)
    {
        base.VisitLoad(properties);
        DelaySelector.LowerValue = properties.Delay;
        maxDelay = properties.MaxDelay;
        randomizeDelay = properties.RandomizeDelay;
    }

    protected override void VisitSave(DelayActionProperties properties)
    {
        base.VisitSave(properties);
        properties.Delay = DelaySelector.LowerValue;
        properties.MaxDelay = maxDelay;
        properties.RandomizeDelay = randomizeDelay;
    }

    protected override Task ExecuteInternal(CancellationToken cancellationToken)
    {
        var delay = randomizeDelay
            ? randomNumberGenerator.GenerateDelay(DelaySelector.LowerValue, maxDelay)
            : DelaySelector.GetValue();
        return Task.Delay(delay, cancellationToken);
    }
}
