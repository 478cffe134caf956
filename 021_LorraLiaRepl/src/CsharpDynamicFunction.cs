/*
 * Dynamic method whose delegate is a one-argument Func<T, TResult>.
 */
using System;
using System.Linq;

namespace LorraLia.Repl;

public sealed class CsharpDynamicFunction<T, TResult> : CsharpDynamicMethod<Func<T, TResult>>
{
    /// <summary>
    /// Takes the first entry of ParameterNames; LINQ First throws when the list is empty.
    /// </summary>
    public string ParameterName => ParameterNames.First();
}
