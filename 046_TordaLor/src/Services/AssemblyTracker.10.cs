/*
 * Keeps a growing list of the assemblies loaded into the current AppDomain, leaving out those
 * whose names start with "System.", "Microsoft." or "netstandard". The constructor first replays
 * the assemblies already loaded, then follows the AppDomain's AssemblyLoad event. Both feed one
 * filter and then one append step, so Assemblies is a single ordered list.
 */
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix("[AppDomain: " + domain.FriendlyName);
        Log.Info(() => $"AppDomain: {new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime } }");
        
        // Defer postpones GetAssemblies until the subscription below runs, so the snapshot is
        // taken inside the constructor at subscribe time.
        var initialAssemblies = Observable
            .Defer(() => domain.GetAssemblies().ToObservable());

        var assemblyLoaded = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => domain.AssemblyLoad += h, h => domain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat lists every snapshot assembly before any assembly reported by a later load event.
        initialAssemblies
            .Concat(assemblyLoaded)
            .Where(FilterIrrelevantAssemblies)
            .Subscribe(ProcessNewAssembly)
            .AddTo(Anchors);
    }
    
    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    private bool FilterIrrelevantAssemblies(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        // For example, "System.Linq" and "Microsoft.CSharp" are skipped, while a name of exactly
        // "System" has no dot and is kept.
        if (!assemblyName.Name.StartsWith("System.") &&
            !assemblyName.Name.StartsWith("Microsoft.") &&
            !assemblyName.Name.StartsWith("netstandard"))
        {
            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => $"skipping assembly {assembly}");
        }
        return false;
    }

    private void ProcessNewAssembly(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => $"Got assembly {assembly}");
        }
        assemblies.Add(assembly);
    }
}
