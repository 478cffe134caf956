/*
 * Script-facing sandbox that sets up its Unity container through callbacks. AddContext and both
 * AddNewExtension overloads hand a setup callback to RegisterTransient and return its
 * IAuraScriptSandbox result, so calls can be chained. The GetService family resolves from
 * Container and passes each result to LogService. AuraTree and Variables are filled by Unity
 * property injection when the container builds the sandbox.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.Loader;
using DynamicData;
using LorraLia.Repl;
using LorraLia.Scripting.Services;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Unity;
using Unity.Extension;
using Unity.Lifetime;

namespace LorraLia.Scripting.Api;

public partial class AuraScriptSandbox : ScriptSandbox, IAuraScriptSandbox
{
    public IAuraScriptSandbox AddContext(IScriptingApiContext context)
    {
        var contextType = context.GetType();
        return RegisterTransient(contextType,
            Container =>
            {
                // The lambda parameter shadows the Container property, so the context goes into
                // whatever container the callback receives. ExternallyControlledLifetimeManager
                // keeps that container from disposing the context. Registering before
                // InitializeContext means a resolve of the context's type inside that call finds
                // it.
                Container.RegisterInstance(context.GetType(),
                    context,
                    new ExternallyControlledLifetimeManager());
                InitializeContext(Container, context);
            });
    }

    public IAuraScriptSandbox AddNewExtension<T>() where T : UnityContainerExtension
    {
        return RegisterTransient(x => x.AddNewExtension(typeof(T)));
    }

    public IAuraScriptSandbox AddNewExtension(Type extensionType)
    {
        return RegisterTransient(x => x.AddNewExtension(extensionType));
    }

    public object GetService(Type type)
    {
        var result = Container.Resolve(type);
        LogService(type, result);
        return result;
    }

    public T GetService<T>()
    {
        return (T) GetService(typeof(T));
    }
    
    /// <summary>
    /// Each typed overload forwards its arguments with typeof(TOut) and casts; a result of another
    /// type throws InvalidCastException.
    /// </summary>
    public TOut GetService<TOut, TIn1>(TIn1 param1)
    {
        return (TOut) GetService(typeof(TOut), param1);
    }
    public TOut GetService<TOut, TIn1, TIn2>(TIn1 param1, TIn2 param2)
    {
        return (TOut) GetService(typeof(TOut), param1, param2);
    }
    public TOut GetService<TOut, TIn1, TIn2, TIn3>(TIn1 param1, TIn2 param2, TIn3 param3)
    {
        return (TOut) GetService(typeof(TOut), param1, param2, param3);
    }
    
    public TOut GetService<TOut, TIn1, TIn2, TIn3, TIn4>(TIn1 param1, TIn2 param2, TIn3 param3, TIn4 param4)
    {
        return (TOut) GetService(typeof(TOut), param1, param2, param3, param4);
    }

    public IFluentLog Log { get; }
    public CompositeDisposable ExecutionAnchors { get; set; }

    [Dependency]
    public IAuraTreeScriptingApi AuraTree { get; init; }
    [Dependency]
    public IVariablesScriptingApi Variables { get; init; }
}
