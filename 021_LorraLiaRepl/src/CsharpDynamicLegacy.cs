/*
 * Builds the source text and the invoker for dynamically compiled C# snippets that either return
 * nothing or return a value, and take either one typed parameter or none. Each class fills the two
 * hooks of LegacyCsharpDynamicMethod. PrepareExecutorMethod wraps SourceCode in a public static
 * method named DynamicClassMethodName. PrepareInvocationDelegate turns the compiled MethodInfo
 * into the matching delegate type. Every generated delegate calls EnsureNotDisposed on each call
 * and then runs the method through reflection.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Scripting;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl;

[Obsolete("Legacy scripting system, replaced with ReplScript")]
public sealed class LegacyCsharpDynamicAction<T> : LegacyCsharpDynamicMethod<Action<T>>
{
    /// <summary>
    /// Used verbatim as the parameter identifier in the generated source, so SourceCode must refer
    /// to the input by this name.
    /// </summary>
    public string ParameterName { get; }

    public LegacyCsharpDynamicAction(string parameterName, IReplProject project) : base(project)
    {
        ParameterName = parameterName;
    }

    protected override string PrepareExecutorMethod()
    {
        // SourceCode becomes a statement through the appended semicolon: with ParameterName "x",
        // the SourceCode "Print(x)" yields the body "Print(x);".
        return @$"public static void {DynamicClassMethodName}({GetFriendlyName(typeof(T))} {ParameterName})
    {{
        {SourceCode};
    }}";
    }

    protected override Action<T> PrepareInvocationDelegate(MethodInfo compiledMethod)
    {
        return input =>
        {
            EnsureNotDisposed();
            // The target is null because the generated method is static, and exceptions thrown by
            // the snippet reach the caller wrapped in TargetInvocationException.
            compiledMethod.Invoke(null, new object[] {input});
        };
    }
}

public sealed class CsharpDynamicAction : LegacyCsharpDynamicMethod<Action>
{
    public CsharpDynamicAction(IReplProject project) : base(project)
    {
    }

    protected override string PrepareExecutorMethod()
    {
        return @$"public static void {DynamicClassMethodName}()
    {{
        {SourceCode};
    }}";
    }

    protected override Action PrepareInvocationDelegate(MethodInfo compiledMethod)
    {
        return () =>
        {
            EnsureNotDisposed();
            compiledMethod.Invoke(null, Array.Empty<object>());
        };
    }
}

[Obsolete("Legacy scripting system, replaced with CsharpScriptAction")]
public sealed class LegacyCsharpDynamicFunction<T, TResult> : LegacyCsharpDynamicMethod<Func<T, TResult>>
{
    public string ParameterName { get; }

    public LegacyCsharpDynamicFunction(string parameterName, IReplProject project) : base(project)
    {
        ParameterName = parameterName;
    }

    protected override string PrepareExecutorMethod()
    {
        // SourceCode must be a single expression because it is placed after return: "x + 1"
        // becomes "return x + 1;".
        return @$"public static {GetFriendlyName(typeof(TResult))} {DynamicClassMethodName}({GetFriendlyName(typeof(T))} {ParameterName})
    {{
        return {SourceCode};
    }}";
    }

    protected override Func<T, TResult> PrepareInvocationDelegate(MethodInfo compiledMethod)
    {
        return (input) =>
        {
            EnsureNotDisposed();
            // The boxed result is cast back to TResult, so the snippet's value must be convertible
            // to that type.
            return (TResult) compiledMethod.Invoke(null, new object[] {input});
        };
    }
}

public sealed class CsharpDynamicFunction<TResult> : LegacyCsharpDynamicMethod<Func<TResult>>
{
    public CsharpDynamicFunction(IReplProject project) : base(project)
    {
    }

    protected override string PrepareExecutorMethod()
    {
        return @$"public static {GetFriendlyName(typeof(TResult))} {DynamicClassMethodName}()
    {{
        return {SourceCode};
    }}";
    }

    protected override Func<TResult> PrepareInvocationDelegate(MethodInfo compiledMethod)
    {
        return () =>
        {
            EnsureNotDisposed();
                return (TResult) compiledMethod.Invoke(null, Array.Empty<object>());
        };
    }
}
