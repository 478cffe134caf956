/*
 * Records a named lifecycle event with its time; IsOfType compares the enum member's name to
 * EventName, ignoring case.
 */
using System;

namespace LorraLia.Shared.Services;

public sealed record LifecycleEventArgs
{
    public string EventName { get; init; }
    
    public DateTimeOffset Timestamp { get; init; }

    public bool IsOfType(LifecycleEventType type)
    {
        var isMatch = type.ToString().Equals(EventName, StringComparison.OrdinalIgnoreCase);
        return isMatch;
    }
}
