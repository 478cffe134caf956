/*
 * Int-backed priority levels, where Low and High sit halfway to the int extremes.
 */
namespace LorraLia.Repl.Visitors;

public enum ScriptVisitorPriority
{
    Default = 0,
    Lowest = int.MinValue,
    Highest = int.MaxValue,
    Low = int.MinValue / 2,
    High = int.MaxValue / 2,
}
