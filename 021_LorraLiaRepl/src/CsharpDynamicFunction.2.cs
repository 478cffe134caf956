/*
 * Wraps a one-argument Func delegate, exposing its parameter name read-only.
 */
using System;

namespace LorraLia.Repl;

public sealed class CsharpDynamicFunction<T, TResult> : CsharpDynamicMethod<Func<T, TResult>>
{
    public string ParameterName { get; }
}
