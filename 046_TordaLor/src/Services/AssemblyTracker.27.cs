/*
 * Collects the current application domain's assemblies whose simple name starts with one of three
 * prefixes into a reactive list that callers see read-only. The constructor logs the domain's
 * details, then joins a snapshot of the assemblies already loaded with a stream of later
 * AssemblyLoad events. It filters that combined stream and appends each match to the list. The
 * subscription's lifetime is tied to Anchors.
 */
using System;
using System.Reactive.Linq;
using System.Reflection;
using DynamicData.Kernel;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        {
            var domain = AppDomain.CurrentDomain;
            Log.AddSuffix(domain.FriendlyName);
            Log.Info($"Initializing with domain: {new {domain, Id = domain.Id, BaseDirectory = domain.BaseDirectory, domain.IsFullyTrusted, MonitoringTotalAllocatedMemorySize = domain.MonitoringTotalAllocatedMemorySize, MonitoringTotalProcessorTime = domain.MonitoringTotalProcessorTime}}");

            // Defer postpones the GetAssemblies call until the Concat below subscribes.
            var existingAssemblies = Observable
                .Defer(() => domain.GetAssemblies().ToObservable());

            var loadedAssemblies = Observable
                .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(handler => domain.AssemblyLoad += handler, handler => domain.AssemblyLoad -= handler)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Concat subscribes to the load events only after the snapshot sequence has finished,
            // so already loaded assemblies are added first.
            Observable
                .Concat(existingAssemblies, loadedAssemblies)
                .Where(IsRelevantAssembly)
                .Subscribe(HandleAssemblyLoaded)
                .AddTo(Anchors);
        }
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    private bool IsRelevantAssembly(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        // The match is case-sensitive on the simple name, so "Microsoft.CSharp" is kept while
        // "System.Linq" is skipped.
        if (assemblyName.Name.StartsWith("TordaLor") || assemblyName.Name.StartsWith("JalleTra") || assemblyName.Name.StartsWith("Microsoft"))
        {
            return true;
        }
            
        // Checking the debug level first means the message string is only built when it will
        // actually be written.
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Skipping assembly: {assembly}");
        }

        return false;
    }

    private void HandleAssemblyLoaded(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Assembly loaded: {assembly}");
        }
        // For assemblies that load later, this runs on whichever thread raised AssemblyLoad.
        assemblies.Add(assembly);
    }
}
