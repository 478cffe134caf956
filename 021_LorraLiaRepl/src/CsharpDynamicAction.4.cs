/*
 * Exposes the parameter name of an Action<T> dynamic method, computed lazily.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace LorraLia.Repl;

public sealed class CsharpDynamicAction<T> : CsharpDynamicMethod<Action<T>>
{
    [AllowNull] private string parameterName;

    /// <summary>
    /// GetParameterName runs only while the field is still null; later reads reuse the stored name.
    /// </summary>
    public string ParameterName => parameterName ??= GetParameterName();
}
