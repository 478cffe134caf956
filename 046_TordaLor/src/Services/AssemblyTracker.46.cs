/*
 * Keeps a growing reactive list of assemblies in the current application domain whose simple name
 * starts with either of two prefixes from string resources. On subscription it first emits the
 * assemblies already loaded, then switches to the domain's AssemblyLoad event for later ones. Both
 * streams pass through one name filter, and each match is appended to the list exposed by
 * Assemblies.
 */
using System;
using System.Linq;
using System.Reactive;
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
        Log.AddSuffix(StringResources.GetString(22009) + domain.FriendlyName);

        Log.Info(StringResources.GetString(21986) +
                 new {applicationDomain = domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime});

        // Defer delays GetAssemblies until subscription, so the snapshot is taken when the
        // pipeline starts rather than when the observable is built.
        var loadedAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());

        // Concat subscribes here only after the snapshot completes, so the load handler is
        // attached after the existing assemblies are emitted.
        var loadedModules = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);

        var filteredAssemblies = loadedAssemblies.Concat(loadedModules)
            .Where(x =>
            {
                var name = x.GetName();
                // Any assembly matching neither prefix is dropped from both the snapshot and later
                // loads.
                if (name.Name.StartsWith(StringResources.GetString(21619)) ||
                    name.Name.StartsWith(StringResources.GetString(21612)))
                {
                    return true;
                }

                // The guard skips building the interpolated message when debug logging is off.
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringResources.GetString(21573)}{x}");
                }

                return false;
            });

        // The subscription starts in the constructor, so the list fills immediately; the handle is
        // kept in Anchors.
        Anchors.Add(filteredAssemblies.Subscribe(x =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringResources.GetString(21657)}{x}");
            }

            assemblies.Add(x);
        }));
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
