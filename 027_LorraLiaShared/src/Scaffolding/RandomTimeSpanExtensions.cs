using LorraLia.Shared.Model;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Scaffolding;

public static class RandomTimeSpanExtensions
{
    public static TimePeriodProperties ToProperties(this RandomTimeSpan timeSpan) => new(timeSpan.Min.TotalMilliseconds, timeSpan.Max.TotalMilliseconds);
    
    /// <summary>
    /// Fractional milliseconds are truncated, so 1.9 ms becomes 1 and the round trip through
    /// ToProperties can lose precision.
    /// </summary>
    public static RandomTimeSpan ToRandomTimeSpan(this TimePeriodProperties properties) => (int)properties.Min..(int)properties.Max;
}
