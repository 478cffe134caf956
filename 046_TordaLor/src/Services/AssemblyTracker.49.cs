/*
 * Keeps a reactive list of the current application domain's assemblies, leaving out those whose
 * names start with "System." or "Microsoft.". The constructor first logs details about the domain.
 * It then subscribes to the assemblies already loaded, followed by later AssemblyLoad events, and
 * appends each assembly that passes the filter to the list. The subscription is tied to Anchors.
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
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Domain {domain.FriendlyName}");
        Log.Info(
            $"Domain info: {new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");
        var initialAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var changes = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(handler => domain.AssemblyLoad += handler, handler => domain.AssemblyLoad -= handler)
            .Select(x => x.EventArgs.LoadedAssembly);
        // Concat subscribes to the load events only after the snapshot sequence has completed.
        initialAssemblies
            .Concat(changes)
            .Where(
                assembly =>
                {
                    var name = assembly.GetName();
                    // A name such as "System.Linq" is filtered out, but a name of exactly "System"
                    // passes because the prefix includes the dot.
                    if (!name.Name.StartsWith("System.") && !name.Name.StartsWith("Microsoft."))
                    {
                        return true;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Assembly discovered: {assembly}");
                    }

                    return false;
                })
            .Subscribe(
                oldInstance =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"New assembly discovered: {oldInstance}");
                    }

                    assemblies.Add(oldInstance);
                })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
