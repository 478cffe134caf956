/*
 * Converts between RandomTimeSpan and its TimePeriodProperties form.
 */
using LorraLia.Shared.Model;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Scaffolding;

public static class RandomTimeSpanExtensions
{
    public static TimePeriodProperties ToProperties(this RandomTimeSpan timeSpan) => new() { Min = timeSpan.Min, Max = timeSpan.Max };
    
    /// <summary>
    /// The int cast truncates milliseconds, so 250.7 ms becomes 250; negative values throw when
    /// they are converted to a Range index.
    /// </summary>
    public static RandomTimeSpan ToRandomTimeSpan(this TimePeriodProperties properties) => (int)properties.Min.TotalMilliseconds..(int)properties.Max.TotalMilliseconds;
}
