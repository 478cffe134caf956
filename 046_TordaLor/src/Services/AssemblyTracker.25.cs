/*
 * Keeps a live list of this program's own assemblies in the current app domain. The constructor
 * emits every assembly already loaded, then each one loaded later through the AssemblyLoad event.
 * It keeps only names starting with the three listed prefixes, appends them to a reactive list
 * exposed read-only, and holds the subscription until Anchors is disposed.
 */
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.Info($"Current app domain: {new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");
        
        Log.AddSuffix($"[AppDomain: {domain.FriendlyName}");

        // Defer takes the GetAssemblies snapshot at subscription time, not when this observable is
        // built.
        var existingAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var assemblyLoadEvent = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to load events only after every existing assembly has been emitted, so
        // already-loaded ones are added first.
        existingAssemblies
            .Concat(assemblyLoadEvent)
            .Where(
                assembly =>
                {
                    var assemblyName = assembly.GetName();
                    if (assemblyName.Name.StartsWith("TordaLor") ||
                        assemblyName.Name.StartsWith("PoeHelper") ||
                        assemblyName.Name.StartsWith("PoeShelf"))
                    {
                        return true;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Skipping assembly {assembly} to reduce log noise");
                    }
                    return false;
                })
            .Subscribe(assembly =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Tracking assembly {assembly}");
                }
                assemblies.Add(assembly);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
