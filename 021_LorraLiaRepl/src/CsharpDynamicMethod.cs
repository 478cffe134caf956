/*
 * Abstract base that pairs C# source with a delegate of type TDelegate, which subclasses build
 * through two hooks: one returns executor method text, the other wraps a reflected method.
 */
using System;
using System.Reflection;
using TordaLor.Scaffolding;

namespace LorraLia.Repl;

public abstract class CsharpDynamicMethod<TDelegate> : DisposableReactiveObjectWithLogger
    where TDelegate : MulticastDelegate
{
    protected const string DynamicClassName = "Executor";
    protected const string DynamicClassMethodName = "Execute";

    protected abstract string PrepareExecutorMethod();

    /// <summary>
    /// The where clause limits TDelegate to delegate types, so the result can be invoked directly.
    /// </summary>
    protected abstract TDelegate PrepareInvocationDelegate(MethodInfo compiledMethod);

    public string SourceCode { get; set; }
    
    public bool IsLive { get; set; }
    
    public IReplProject Project { get; }
    
    public string ExecutorSourceCode { get; }
    
    /// <summary>
    /// Get-only, so it can be assigned only during construction.
    /// </summary>
    public TDelegate Delegate { get; }
}
