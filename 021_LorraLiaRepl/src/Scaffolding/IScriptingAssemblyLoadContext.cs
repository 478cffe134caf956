/*
 * A named assembly load context that can be unloaded. It accepts extra component paths, can
 * resolve from the AppDomain, and publishes resolved assemblies.
 */
using System.Reflection;
using System.Runtime.Loader;

namespace LorraLia.Repl.Scaffolding;

public interface IScriptingAssemblyLoadContext : IDisposable
{
    string ContextName { get; }
    
    bool IsUnloaded { get; }
    
    void AddAdditionalPath(FileInfo componentAssembly);

    bool TryResolveFromAppDomain(AssemblyName assemblyName, out Assembly assembly);
    
    IObservable<Assembly> WhenResolvedAssembly { get; }

    event Func<AssemblyLoadContext, AssemblyName, Assembly> Resolving;

    event Action<AssemblyLoadContext> Unloading;

    /// <summary>
    /// Matches AssemblyLoadContext's unmanaged-DLL hook: it takes the requesting assembly and the
    /// library name and returns a native handle.
    /// </summary>
    event Func<Assembly, string, nint> ResolvingUnmanagedDll;
}
