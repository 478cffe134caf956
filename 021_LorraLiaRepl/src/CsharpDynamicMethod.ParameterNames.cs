/*
 * Adds a read-only parameter name to the one-argument action and function forms.
 */
using System;

namespace LorraLia.Repl;

public sealed partial class CsharpDynamicAction<T> : CsharpDynamicMethod<Action<T>>
{
    public string ParameterName { get; }
}

public sealed partial class CsharpDynamicFunction<T, TResult> : CsharpDynamicMethod<Func<T, TResult>>
{
    public string ParameterName { get; }
}
