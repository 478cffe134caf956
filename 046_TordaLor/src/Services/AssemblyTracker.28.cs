/*
 * Collects the current AppDomain's assemblies into a reactive list: first those already loaded
 * when the tracker is built, then each one loaded later. Assemblies whose names start with System,
 * Microsoft.AspNetCore. or Microsoft.VisualStudio are left out. The constructor builds the whole
 * pipeline and adds its subscription to Anchors instead of keeping it in a field.
 */
using System;
using System.Collections.Immutable;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

    public AssemblyTracker()
    {
        var currentDomain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Assembly[{currentDomain.FriendlyName}");
        var domainInfo = new
        {
            Domain = currentDomain,
            currentDomain.Id,
            currentDomain.BaseDirectory,
            currentDomain.IsFullyTrusted,
            currentDomain.MonitoringTotalAllocatedMemorySize,
            currentDomain.MonitoringTotalProcessorTime
        };
        Log.Info($"Started monitoring for AppDomain {domainInfo}");

        // Defer calls GetAssemblies only when Concat subscribes, not when this observable is
        // built.
        var preloadedAssemblies = Observable.Defer(() => currentDomain.GetAssemblies().ToObservable());
        var newAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(e => currentDomain.AssemblyLoad += e,
                e => currentDomain.AssemblyLoad -= e)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to AssemblyLoad only after the preloaded snapshot has been emitted in
        // full, so the list holds the snapshot first and later loads after it.
        preloadedAssemblies.Concat(newAssemblies)
            .Where(FilterAssembly)
            .Subscribe(DoTrackAssembly)
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    private bool FilterAssembly(Assembly assembly)
    {
        var name = assembly.GetName();

        // The prefix checks are case-sensitive, and a bare System prefix also drops a name such as
        // SystemsHelper, while Microsoft.Extensions.Logging passes.
        if (name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft.AspNetCore.") ||
            name.Name.StartsWith("Microsoft.VisualStudio"))
        {
            // Checking IsDebugEnabled first avoids building the interpolated message when debug
            // logging is off.
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Assembly skipped: {assembly}");
            }
            return false;
        }

        return true;
    }

    private void DoTrackAssembly(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Logged new assembly: {assembly}");
        }
        // There is no duplicate check, and AssemblyLoad fires on the thread that loaded the
        // assembly, so Add can run away from the constructing thread.
        assemblies.Add(assembly);
    }
}
