/*
 * Keeps a growing list of the assemblies in the current application domain: first those already
 * loaded when the tracker is built, then each one loaded afterwards. Assemblies whose names start
 * with System, Microsoft or mscorlib are left out. Both sources feed one subscription, which is
 * tied to Anchors.
 */
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : TordaLor.Scaffolding.DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly TordaLor.Scaffolding.ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;

        Log.AddSuffix($"Appdomain: {appDomain.FriendlyName}");
        Log.Info($"TrackAssemblies in appDomain {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");
        // Defer calls GetAssemblies only when Concat subscribes, not here, so the snapshot
        // reflects that moment.
        var allAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());

        var loadAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => appDomain.AssemblyLoad += x, x => appDomain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);
        
        // Concat listens to AssemblyLoad only after every snapshot assembly has been passed on, so
        // the list starts with the preloaded assemblies in GetAssemblies order.
        Observable.Concat(allAssemblies, loadAssemblies).Where(FilterAssemblies).Subscribe(OnAssemblyAdded).AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    private bool FilterAssemblies(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        // These are case-sensitive prefix tests, so a name such as SystemsCore is also skipped,
        // while system.Tools is kept.
        if (assemblyName.Name.StartsWith("System") ||
            assemblyName.Name.StartsWith("Microsoft") ||
            assemblyName.Name.StartsWith("mscorlib"))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Skipping assembly from framework: {assembly}");
            }
            return false;
        }
        return true;
    }

    private void OnAssemblyAdded(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding assembly: {assembly}");
        }
        // There is no duplicate check, and for later loads this runs on the thread that raised
        // AssemblyLoad.
        assemblies.Add(assembly);
    }
}
