/*
 * Keeps a live list of the assemblies loaded into the current app domain, leaving out test proxy
 * and TestableIO assemblies. The constructor logs the domain's details, then subscribes once to
 * the assemblies already loaded followed by later AssemblyLoad events. Each assembly that passes
 * the filter is appended to the list exposed as Assemblies. The subscription is tied to Anchors,
 * so disposing the tracker stops tracking.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    public AssemblyTracker()
    {
        var currentDomain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Domain {currentDomain.FriendlyName}");
        Log.Info(
            $"App domain: {new { currentDomain, currentDomain.Id, currentDomain.BaseDirectory, currentDomain.IsFullyTrusted, currentDomain.MonitoringTotalAllocatedMemorySize, currentDomain.MonitoringTotalProcessorTime }}");

        // Defer postpones GetAssemblies until subscription, which happens in the Subscribe call
        // below.
        var currentAssemblies = Observable.Defer(() => currentDomain.GetAssemblies().ToObservable());
        // The AssemblyLoad handler is attached on subscription and detached when the subscription
        // is disposed.
        var newAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                h => currentDomain.AssemblyLoad += h,
                h => currentDomain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat emits the snapshot first and only then switches to load events, which never
        // complete.
        var shownAssemblies = currentAssemblies
            .Concat(newAssemblies)
            .Where(ShouldInclude)
            .Subscribe(
                x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Found tracked assembly: {x}");
                    }

                    assemblies.Add(x);
                });

        shownAssemblies.AddTo(Anchors);
        
        // The prefix match is case-sensitive, so "DynamicProxyGenAssembly2" is skipped but
        // "dynamicproxygenassembly2" is kept.
        bool ShouldInclude(Assembly assembly)
        {
            var name = assembly.GetName();
            if (name.Name.StartsWith("DynamicProxyGenAssembly") || name.Name.StartsWith("TestableIO"))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"Skipping hidden test assembly {assembly}");
                }

                return false;
            }

            return true;
        }
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    private readonly ReactiveList<Assembly> assemblies = new();
}
