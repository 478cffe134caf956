/*
 * Extends an assembly load context for scripts so it can resolve the dependencies of added
 * component assemblies and report each assembly it loads that way. AddAdditionalPath hooks one
 * resolver per component into Resolving and records the unhook in Anchors. Dispose runs those
 * unhooks, completes WhenResolvedAssembly, unloads the context if it is collectible, and does this
 * once only.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.Loader;
using TordaLor.IO;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Repl.Scaffolding;

public partial class ScriptingAssemblyLoadContext : AssemblyLoadContext, IScriptingAssemblyLoadContext, IDisposable
{
    private readonly ISubject<Assembly> whenResolvedAssembly = new Subject<Assembly>();

    public IFluentLog Log { get; } = typeof(ScriptingAssemblyLoadContext).PrepareLogger();

    public CompositeDisposable Anchors { get; } = new();

    public string ContextName => Name;

    public bool IsUnloaded { get; private set; }

    public IObservable<Assembly> WhenResolvedAssembly => whenResolvedAssembly;

    public void AddAdditionalPath(FileInfo componentAssembly)
    {
        // The resolver reads the component's dependency data, so names are looked up as that
        // component would see them. Each call adds another handler, and the runtime uses the first
        // handler that returns an assembly.
        var resolver = new AssemblyDependencyResolver(componentAssembly.FullName);

        Assembly ResolveFromPath(AssemblyLoadContext context, AssemblyName assemblyName)
        {
            var assemblyPath = resolver.ResolveAssemblyToPath(assemblyName);
            if (string.IsNullOrEmpty(assemblyPath))
            {
                // Null lets the next Resolving handler, or the normal load failure, take over.
                return null;
            }

            var assembly = context.LoadFromAssemblyPath(assemblyPath);
            whenResolvedAssembly.OnNext(assembly);
            return assembly;
        }

        Resolving += ResolveFromPath;
        Anchors.Add(Disposable.Create(() => Resolving -= ResolveFromPath));
    }

    public override string ToString()
    {
        return $"{nameof(ScriptingAssemblyLoadContext)} {ContextName}, unloaded: {IsUnloaded}";
    }

    public void Dispose()
    {
        // Later calls return at once, so OnCompleted and Unload never run twice.
        if (IsUnloaded)
        {
            return;
        }

        Anchors.Dispose();
        whenResolvedAssembly.OnCompleted();
        if (IsCollectible)
        {
            Unload();
        }

        IsUnloaded = true;
    }

    public bool TryResolveFromAppDomain(AssemblyName assemblyName, out Assembly assembly)
    {
        // Searches every assembly loaded in the process, in any context, and takes the first whose
        // identity satisfies the requested name.
        assembly = AppDomain.CurrentDomain
            .GetAssemblies()
            .FirstOrDefault(x => AssemblyName.ReferenceMatchesDefinition(assemblyName, x.GetName()));
        return assembly != null;
    }

    event Func<AssemblyLoadContext, AssemblyName, Assembly> IScriptingAssemblyLoadContext.Resolving
    {
        add => Resolving += value;
        remove => Resolving -= value;
    }

    event Action<AssemblyLoadContext> IScriptingAssemblyLoadContext.Unloading
    {
        add => Unloading += value;
        remove => Unloading -= value;
    }

    event Func<Assembly, string, nint> IScriptingAssemblyLoadContext.ResolvingUnmanagedDll
    {
        add => ResolvingUnmanagedDll += value;
        remove => ResolvingUnmanagedDll -= value;
    }
}
