/*
 * Turns a user-supplied C# statement into a callable Action, with or without one typed parameter.
 * Each class supplies the generated static method text and the wrapper delegate that the shared
 * base class compiles and exposes.
 */
using System.Reflection;

namespace LorraLia.Web.Repl;

public sealed class CsharpDynamicAction<T> : CsharpDynamicMethod<Action<T>>
{
    public CsharpDynamicAction(string parameterName)
    {
        ParameterName = parameterName;
    }

    public string ParameterName { get; }

    protected override string PrepareExecutorMethod()
    {
        // SourceCode is pasted in as a statement with a semicolon appended, so with T int and
        // ParameterName x it becomes public static void Execute(int x) { ...; }.
        return $@"public static void {DynamicClassMethodName}({GetFriendlyName(typeof(T))} {ParameterName})
    {{
        {SourceCode};
    }}";
    }

    protected override Action<T> PrepareInvocationDelegate(MethodInfo compiledMethod)
    {
        return input =>
        {
            EnsureNotDisposed();
            compiledMethod.Invoke(null, new object[] { input });
        };
    }
}

public sealed class CsharpDynamicAction : CsharpDynamicMethod<Action>
{
    protected override string PrepareExecutorMethod()
    {
        return $@"public static void {DynamicClassMethodName}()
    {{
        {SourceCode};
    }}";
    }

    protected override Action PrepareInvocationDelegate(MethodInfo compiledMethod)
    {
        return () =>
        {
            EnsureNotDisposed();
            compiledMethod.Invoke(null, new object[] { });
        };
    }
}
