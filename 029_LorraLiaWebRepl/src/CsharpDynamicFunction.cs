/*
 * Turns a user-supplied C# expression into a callable Func, with or without one typed parameter.
 * It generates a static method that returns the expression and wraps the compiled MethodInfo so
 * each call casts the result to TResult.
 */
using System.Reflection;

namespace LorraLia.Web.Repl;

public sealed class CsharpDynamicFunction<T, TResult> : CsharpDynamicMethod<Func<T, TResult>>
{
    public CsharpDynamicFunction(string parameterName)
    {
        ParameterName = parameterName;
    }

    public string ParameterName { get; }

    protected override string PrepareExecutorMethod()
    {
        // SourceCode follows return, so it must be a single expression: with T int, TResult
        // string, ParameterName x and SourceCode x.ToString() this yields public static string
        // Execute(int x) { return x.ToString(); }.
        return $@"public static {GetFriendlyName(typeof(TResult))} {DynamicClassMethodName}({GetFriendlyName(typeof(T))} {ParameterName})
    {{
        return {SourceCode};
    }}";
    }

    protected override Func<T, TResult> PrepareInvocationDelegate(MethodInfo compiledMethod)
    {
        return input =>
        {
            EnsureNotDisposed();
            var result = compiledMethod.Invoke(null, new object[] { input });
            return (TResult)result;
        };
    }
}

public sealed class CsharpDynamicFunction<TResult> : CsharpDynamicMethod<Func<TResult>>
{
    protected override string PrepareExecutorMethod()
    {
        return $@"public static {GetFriendlyName(typeof(TResult))} {DynamicClassMethodName}()
    {{
        return {SourceCode};
    }}";
    }

    protected override Func<TResult> PrepareInvocationDelegate(MethodInfo compiledMethod)
    {
        return () =>
        {
            EnsureNotDisposed();
            var result = compiledMethod.Invoke(null, new object[] { });
            return (TResult)result;
        };
    }
}
