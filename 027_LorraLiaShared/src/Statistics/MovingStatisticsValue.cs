namespace LorraLia.Shared.Statistics;

/// <summary>
/// A measured value together with its statistics over a moving window of recent samples.
/// </summary>
public readonly record struct MovingStatisticsValue<T>
{
    public T Current { get; init; }

    public T Min { get; init; }

    public T Max { get; init; }

    public T Average { get; init; }
}
