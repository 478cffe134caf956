/*
 * Collects into an observable list every assembly in the current application domain whose simple
 * name does not start with System or Microsoft, covering both assemblies already loaded and those
 * loaded later. The constructor logs details of the domain, joins a snapshot of existing
 * assemblies to the stream of load events, filters that stream, and adds each remaining assembly
 * to the list. The subscription is added to Anchors.
 */
using System;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies;

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    public AssemblyTracker()
    {
        assemblies = new ReactiveList<Assembly>();
        var domain = AppDomain.CurrentDomain;

        Log.AddSuffix($"Installing AssemblyTracker in AppDomain {domain.FriendlyName}");
        Log.Info($"Current AppDomain: {new {domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime}}");
        // Defer delays GetAssemblies until the pipeline below subscribes, so the snapshot is taken
        // at that moment.
        var existingAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var loadedAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
            h => domain.AssemblyLoad += h,
            h => domain.AssemblyLoad -= h).Select(x => x.EventArgs.LoadedAssembly);
        // Concat attaches the AssemblyLoad handler only after every assembly in the snapshot has
        // been passed on.
        existingAssemblies
            .Concat(loadedAssemblies)
            .Where(
                x =>
                {
                    var assemblyName = x.GetName();
                    // This is a plain prefix match, so a name such as SystemTools is skipped as
                    // well.
                    if (assemblyName.Name.StartsWith("System") || assemblyName.Name.StartsWith("Microsoft"))
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Skipping assembly from tracking: {x}");
                        }
                        return false;
                    }
                    return true;
                })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Saving assembly in tracker: {x}");
                }
                // For assemblies loaded later, Add runs on whichever thread raised AssemblyLoad.
                assemblies.Add(x);
            }).AddTo(Anchors);
    }
}
