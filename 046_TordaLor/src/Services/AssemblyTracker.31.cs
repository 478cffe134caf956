/*
 * Collects the assemblies loaded into the current application domain into a reactive list that
 * callers read through Assemblies. It first takes those already loaded, then each one reported by
 * the AssemblyLoad event. Assemblies whose simple name starts with either of two excluded prefixes
 * are dropped with a debug message. All of this is set up in the constructor, and the subscription
 * is added to Anchors.
 */
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {            
        var current = AppDomain.CurrentDomain;
        Log.AddSuffix("AppDomain " + current.FriendlyName);

        Log.Info(() => $"Initializing assembly tracker for application domain: " +
                       $"{new
                       {
                           current,
                           current.Id, 
                           current.BaseDirectory,
                           current.IsFullyTrusted,
                           current.MonitoringTotalAllocatedMemorySize,
                           current.MonitoringTotalProcessorTime,
                       }}");
            
        // Defer postpones GetAssemblies until the subscription below, so the snapshot is taken
        // when tracking starts rather than when the pipeline is built.
        var preLoaded = Observable.Defer(() => current.GetAssemblies().ToObservable());
        // FromEventPattern attaches the AssemblyLoad handler only when subscribed and detaches it
        // when the subscription is disposed.
        var addedAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                h => current.AssemblyLoad += h,
                h => current.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);
        (preLoaded
            .Concat(addedAssemblies))
            .Where(x =>
            {
                var assemblyName = x.GetName();
                // The prefix test is case-sensitive and matches the start of the simple name.
                if (!assemblyName.Name.StartsWith("MyCompany") && !assemblyName.Name.StartsWith("JetBrains"))
                {
                    return true;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug(() => $"Skipping assembly {x}");
                }

                return false;
            })
            .Subscribe(
                x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(() => $"Discovered assembly {x}");
                    }
                        
                    // Every assembly that passes the filter ends up here, whether pre-loaded or
                    // loaded later.
                    assemblies.Add(x);
                })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
