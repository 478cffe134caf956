/*
 * Keeps a growing list of loaded assemblies whose simple names start with "Poe" or "HavenLib". The
 * constructor logs details of the current application domain. It then subscribes to a stream that
 * first replays the assemblies already loaded in the domain and then follows each later
 * AssemblyLoad event. Assemblies whose names match are appended to the list, which callers see
 * only through the read-only Assemblies view. Any other assembly is skipped, with a debug-level
 * log entry.
 */
using System.Reflection;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    public AssemblyTracker()
    {
        assemblies = new ReactiveList<Assembly>();

        var currentDomain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Domain - {currentDomain.FriendlyName}");
        Log.Info($"Current domain: {new { currentDomain, currentDomain.Id, currentDomain.BaseDirectory, currentDomain.IsFullyTrusted, currentDomain.MonitoringTotalAllocatedMemorySize, currentDomain.MonitoringTotalProcessorTime }}");

        // Defer takes the GetAssemblies snapshot only when the subscription starts, and Concat
        // attaches the AssemblyLoad handler only after that snapshot has been emitted in full.
        var currentAssemblies = Observable.Defer(() => currentDomain.GetAssemblies().ToObservable())
            .Concat(Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => currentDomain.AssemblyLoad += x, x => currentDomain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly));

        currentAssemblies
            .Where(assembly =>
            {
                var assemblyName = assembly.GetName();
                if (assemblyName.Name.StartsWith("Poe") || assemblyName.Name.StartsWith("HavenLib"))
                {
                    return true;
                }
                
                if (Log.IsDebugEnabled) Log.Debug($"Name doesn't match HavenLib or Poe*, skipping assembly from tracking: {assembly}");
                return false;
            })
            .Subscribe(assembly =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"Discovered assembly {assembly}");
                assemblies.Add(assembly);
            })
            .AddTo(Anchors);
    }

    private readonly ReactiveList<Assembly> assemblies;

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
