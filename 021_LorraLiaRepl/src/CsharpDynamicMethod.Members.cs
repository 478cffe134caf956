using System.Reflection;

namespace LorraLia.Repl;

public sealed partial class CsharpDynamicAction<T>
{
    public CsharpDynamicAction(string parameterName)
    {
        ParameterName = parameterName;
    }

    protected override string PrepareExecutorMethod()
    {
        return $@"public static void {DynamicClassMethodName}({typeof(T).FullName} {ParameterName})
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

public sealed partial class CsharpDynamicFunction<T, TResult>
{
    public CsharpDynamicFunction(string parameterName)
    {
        ParameterName = parameterName;
    }

    protected override string PrepareExecutorMethod()
    {
        return $@"public static {typeof(TResult).FullName} {DynamicClassMethodName}({typeof(T).FullName} {ParameterName})
    {{
        return {SourceCode};
    }}";
    }

    protected override Func<T, TResult> PrepareInvocationDelegate(MethodInfo compiledMethod)
    {
        return input =>
        {
            EnsureNotDisposed();
            return (TResult) compiledMethod.Invoke(null, new object[] { input });
        };
    }
}
