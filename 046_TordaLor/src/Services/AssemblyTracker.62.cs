/*
 * Keeps a reactive list of the assemblies in the current application domain, leaving out any whose
 * name starts with "Microsoft." or "System". The constructor fills the list with the assemblies
 * already loaded, then appends each assembly the domain reports loading afterwards. The
 * subscription that feeds the list is registered in Anchors.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<System.Reflection.Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Domain: {appDomain.FriendlyName}");
        Log.Info($"Loaded assemblies: {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");
        
        // Defer puts off the GetAssemblies call until subscription, so the snapshot is taken when
        // the chain below subscribes, at the end of the constructor.
        var loadedAssembliesStream = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var newAssembliesStream = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                x => appDomain.AssemblyLoad += x, 
                x => appDomain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat emits the whole snapshot before it subscribes to the load event, so assemblies
        // that were already loaded come first in the list, followed by later loads in the order
        // the event reports them.
        loadedAssembliesStream
            .Concat(newAssembliesStream)
            .Where(x =>
            {
                var name = x.GetName();
                if (name.Name.StartsWith("Microsoft.") || name.Name.StartsWith("System"))
                {
                    Log.Debug($@"Skipping Microsoft/System assembly: {x}");
                    return false;
                }

                return true;
            })
            .Subscribe(x =>
            {
                Log.Debug($@"Loaded assembly: {x}");
                // The list is only ever added to; nothing here removes an entry.
                assemblies.Add(x);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<System.Reflection.Assembly> Assemblies => assemblies;
}
