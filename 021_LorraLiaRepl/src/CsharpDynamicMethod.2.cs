/*
 * Wraps one-argument actions and functions as dynamic methods, naming their parameter from
 * LocalVariables.
 */
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;

namespace LorraLia.Repl;

public sealed class CsharpDynamicAction<T> : CsharpDynamicMethod<Action<T>>
{
    /// <summary>
    /// Throws unless exactly one local variable exists.
    /// </summary>
    public string ParameterName => LocalVariables.Single().Name;
}

public sealed class CsharpDynamicFunction<T, TResult> : CsharpDynamicMethod<Func<T, TResult>>
{
    public string ParameterName => LocalVariables.Single().Name;
}
