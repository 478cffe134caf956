/*
 * Exposes the parameter name of a Func<T, TResult> dynamic method, recomputed on every read
 * without caching.
 */
using System;
using System.Text.Json.Serialization;

namespace LorraLia.Repl;

public sealed class CsharpDynamicFunction<T, TResult> : CsharpDynamicMethod<Func<T, TResult>>
{
    public string ParameterName => GetParameterName();
}
