using System;

namespace TordaLor.Scaffolding.WPF;

/// <summary>
/// Event data carrying one value, e.g. the new IsVisible of an element.
/// </summary>
public sealed class EventArgs<T> : EventArgs
{
    public EventArgs(T value)
    {
        Value = value;
    }

    public T Value { get; }
}
