/*
 * Supplies a time period: the lower value when randomization is off, otherwise a delay drawn by
 * the random number generator between the lower and upper values. Setters raise change
 * notifications only when the value differs. A validation rule and a guard in GetValue both
 * require the upper value to be at least the lower one while randomizing.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Wpf.Scaffolding;
using PropertyBinder;

namespace TordaLor.UI;

internal sealed class RandomPeriodSelector : ValidatableReactiveObject<RandomPeriodSelector>,
    IRandomPeriodSelector
{
    private static readonly IFluentLog Log = typeof(RandomPeriodSelector).PrepareLogger();
    private static readonly Binder<RandomPeriodSelector> Binder = new();

    private readonly IRandomNumberGenerator randomNumberGenerator;

    private TimeSpan minimum = TimeSpan.Zero;
    private TimeSpan maximum = TimeSpan.MaxValue;
    private TimeSpan lowerValue;
    private TimeSpan upperValue;
    private bool randomizeValue;

    public RandomPeriodSelector(IRandomNumberGenerator randomNumberGenerator)
    {
        this.randomNumberGenerator = randomNumberGenerator;
        // The rule only applies while RandomizeValue is true: lower 5s with upper 3s fails with a
        // message naming both values, but passes once randomization is off.
        this.ValidationRule(x => x.UpperValue, x=> !RandomizeValue || x >= LowerValue, x=>$"{x} should be >= {LowerValue}");
        
        // The shared static binder is attached per instance, and the attachment is added to
        // Anchors so its lifetime follows this object's.
        Binder.Attach(this).AddTo(Anchors);
    }

    public TimeSpan Minimum
    {
        get => minimum;
        set
        {
            if (TimeSpan.Equals(minimum, value))
            {
                return;
            }
            minimum = value;
            RaisePropertyChanged();
        }
    }

    public TimeSpan Maximum => maximum;

    public TimeSpan LowerValue
    {
        get => lowerValue;
        set
        {
            if (TimeSpan.Equals(lowerValue, value))
            {
                return;
            }
            lowerValue = value;
            RaisePropertyChanged();
        }
    }

    public TimeSpan UpperValue => upperValue;

    public bool RandomizeValue => randomizeValue;

    public TimeSpan GetValue()
    {
        // Mirrors the validation rule, so an inverted range throws here instead of reaching the
        // generator.
        if (RandomizeValue && UpperValue < LowerValue)
        {
            throw new InvalidOperationException($"Inconsistent state: {LowerValue} - {UpperValue}");
        }
            
        if (!RandomizeValue)
        {
            return LowerValue;
        }
        
        return randomNumberGenerator.GenerateDelay(LowerValue, UpperValue);
    }
}
