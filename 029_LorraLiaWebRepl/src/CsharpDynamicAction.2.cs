/*
 * Specializes the dynamic method base to Action<T> delegates and reads the single parameter's name
 * from Params[0].
 */
using System;

namespace LorraLia.Web.Repl;

public sealed class CsharpDynamicAction<T> : CsharpDynamicMethod<Action<T>>
{
    public string ParameterName => Params[0];
}
