/*
 * Keeps a reactive list of the assemblies in the current application domain. The constructor logs
 * the domain's details, then sends the assemblies already loaded, followed by each later load
 * event, through IsTracked into HandleAssembly. HandleAssembly appends them to the list that
 * Assemblies exposes. The subscription is added to Anchors, so its lifetime follows theirs.
 */
using System;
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
        Log.AddSuffix(TextResources.grskjxmpip(7921) + domain.FriendlyName);
        Log.Info(TextResources.grskjxmpip(7774) + new
        {
            AppDomain = domain,
            domain.Id,
            domain.BaseDirectory,
            domain.IsFullyTrusted,
            domain.MonitoringTotalAllocatedMemorySize,
            domain.MonitoringTotalProcessorTime
        });

        // Defer postpones the GetAssemblies snapshot until subscription, so the snapshot is taken
        // when Concat subscribes below.
        var existingAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var loadedAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                handler => domain.AssemblyLoad += handler,
                handler => domain.AssemblyLoad -= handler)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat emits the whole snapshot before any assembly reported by a load event.
        existingAssemblies
            .Concat(loadedAssemblies)
            .Where(IsTracked)
            .Subscribe(HandleAssembly)
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    private bool IsTracked(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        // Rejects names that start with either of the two resource prefixes; every other assembly
        // is tracked.
        if (!assemblyName.Name.StartsWith(TextResources.grskjxmpip(6608)) && !assemblyName.Name.StartsWith(TextResources.grskjxmpip(6565)))
        {
            return true;
        }

        // Rejections are logged only when debug is enabled, so the message is not built otherwise.
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{TextResources.grskjxmpip(6534)}{assembly}");
        }
        return false;
    }

    private void HandleAssembly(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{TextResources.grskjxmpip(6479)}{assembly}");
        }
        assemblies.Add(assembly);
    }
}
