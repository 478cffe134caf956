/*
 * Specializes the dynamic method base to Func<T, TResult> delegates and reads the single
 * argument's name from Params[0].
 */
using System;

namespace LorraLia.Web.Repl;

public sealed class CsharpDynamicFunction<T, TResult> : CsharpDynamicMethod<Func<T, TResult>>
{
    public string ParameterName => Params[0];
}
