/*
 * Dynamic method whose delegate is a one-argument Action<T>.
 */
using System;
using System.Linq;

namespace LorraLia.Repl;

public sealed class CsharpDynamicAction<T> : CsharpDynamicMethod<Action<T>>
{
    /// <summary>
    /// Takes the first entry of ParameterNames; LINQ First throws when the list is empty.
    /// </summary>
    public string ParameterName => ParameterNames.First();
}
