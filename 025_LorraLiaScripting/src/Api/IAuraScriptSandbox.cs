using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using TordaLor.Logging;
using LorraLia.Shared.Model;
using Unity.Extension;

namespace LorraLia.Scripting.Api;

/// <summary>
/// Sandbox for aura scripts that adds service resolution from the Unity container, custom APIs,
/// logging and execution anchors.
/// </summary>
public interface IAuraScriptSandbox : IScriptSandbox, IDisposable
{
    /// <summary>
    /// Resolve instance of service registered in Unity container
    /// </summary>
    T GetService<T>();

    /// <summary>
    /// Resolves TOut and passes the given values as constructor parameters, one overload for each
    /// number of parameters.
    /// </summary>
    TOut GetService<TOut, TIn1>(TIn1 param1);
    object GetService(Type type);

    TOut GetService<TOut, TIn1, TIn2>(TIn1 param1, TIn2 param2);

    TOut GetService<TOut, TIn1, TIn2, TIn3>(TIn1 param1, TIn2 param2, TIn3 param3);

    TOut GetService<TOut, TIn1, TIn2, TIn3, TIn4>(
        TIn1 param1,
        TIn2 param2,
        TIn3 param3,
        TIn4 param4);

    /// <summary>
    /// Adds custom API, which exposes its functionality to enduser script
    /// </summary>
    IAuraScriptSandbox AddContext(IScriptingApiContext context);

    /// <summary>
    /// Adds Unity extension definition. Created instance of extension will be added to script container.
    /// Subsequent calls to AddNewExtension with the same extension type will not re-register extension.
    /// </summary>
    IAuraScriptSandbox AddNewExtension<T>() where T : UnityContainerExtension;

    /// <summary>
    /// Obsolete method, calling this method will NOT rebuild userscript with a new Unity extension
    /// NOT recommended to use
    /// </summary>
    IAuraScriptSandbox AddNewExtension(
        Type extensionType);

    IFluentLog Log { get; }

    /// <summary>
    /// Disposables that live as long as the current script run.
    /// </summary>
    CompositeDisposable ExecutionAnchors { get; set; }

    /// <summary>
    /// Redeclared so that scripts working against this interface can call the sleeps without
    /// casting.
    /// </summary>
    new void Sleep(TimeSpan delay);

    new void Sleep(int delayMs);

    new void Sleep(double delayMs);

    new void Sleep(double minDelayMs, double maxDelayMs);
}
