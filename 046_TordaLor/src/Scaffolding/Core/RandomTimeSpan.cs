using System;
using System.Threading;

namespace TordaLor.Scaffolding;

/// <summary>
/// Time span drawn at random between Min and Max (both inclusive); Min equal to Max is a constant.
/// A Range converts to it as milliseconds, e.g. 100..250.
/// </summary>
public readonly record struct RandomTimeSpan
{
    private static readonly ThreadSafeRandom Random = new();

    public RandomTimeSpan(TimeSpan min, TimeSpan max)
    {
        if (max < min)
        {
            throw new ArgumentOutOfRangeException(nameof(max), $"Max {max} must not be less than min {min}");
        }

        Min = min;
        Max = max;
    }

    public TimeSpan Min { get; init; }

    public TimeSpan Max { get; init; }

    public bool IsConstant => Min == Max;

    public static RandomTimeSpan Constant(TimeSpan value) => new(value, value);

    public static RandomTimeSpan FromSeconds(TimeSpan min, TimeSpan max) => new(min, max);

    public TimeSpan GenerateRandomValue()
    {
        if (IsConstant)
        {
            return Min;
        }

        var range = (Max - Min).Ticks;
        return Min + TimeSpan.FromTicks((long) (Random.NextDouble() * (range + 1)));
    }

    public static implicit operator RandomTimeSpan(System.Range milliseconds)
    {
        if (milliseconds.Start.IsFromEnd || milliseconds.End.IsFromEnd)
        {
            throw new ArgumentException($"Range {milliseconds} must count from the start", nameof(milliseconds));
        }

        return new RandomTimeSpan(TimeSpan.FromMilliseconds(milliseconds.Start.Value), TimeSpan.FromMilliseconds(milliseconds.End.Value));
    }

    public static implicit operator RandomTimeSpan(TimeSpan value) => Constant(value);

    public override string ToString() => IsConstant ? $"{Min}" : $"{Min}..{Max}";
}
