/*
 * Wraps a one-parameter Action delegate, exposing its parameter name read-only.
 */
using System;

namespace LorraLia.Repl;

public sealed class CsharpDynamicAction<T> : CsharpDynamicMethod<Action<T>>
{
    public string ParameterName { get; }
}
