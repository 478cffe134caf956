/*
 * Keeps a live list of the program's own assemblies, starting with those already loaded in the
 * current AppDomain and adding each one loaded later. The constructor first logs details of the
 * AppDomain and adds its friendly name as a logger suffix, then builds the assembly stream and
 * subscribes to it. Names that do not start with one of the three listed prefixes are dropped,
 * with a debug message. The subscription is added to Anchors, so it ends when Anchors is disposed.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        {
            var appDomain = AppDomain.CurrentDomain;
            Log.Info($@"AppDomain info: 
{new
{
appDomain,
Id = appDomain.Id,
BaseDirectory = appDomain.BaseDirectory,
IsFullyTrusted = appDomain.IsFullyTrusted,
MonitoringTotalAllocatedMemorySize = appDomain.MonitoringTotalAllocatedMemorySize,
MonitoringTotalProcessorTime = appDomain.MonitoringTotalProcessorTime,
}}");
            Log.AddSuffix($@"AppDomain:{appDomain.FriendlyName}");
        }
        // Turns the AssemblyLoad event into a stream of the loaded assemblies.
        var assemblyLoadObservable = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => AppDomain.CurrentDomain.AssemblyLoad += x, x => AppDomain.CurrentDomain.AssemblyLoad -= x).Select(x => x.EventArgs.LoadedAssembly);
        // Defer takes the GetAssemblies snapshot only at subscription time, and Concat attaches
        // the load handler only after that snapshot has been fully emitted.
        Observable.Defer(() => AppDomain.CurrentDomain.GetAssemblies().ToObservable()).Concat(assemblyLoadObservable)
            .Where(assembly =>
            {
                var assemblyName = assembly.GetName();
                // Matching is by prefix, so a name like TordaLor.Services passes the filter.
                if (assemblyName.Name.StartsWith(@"TordaLor") ||
                    assemblyName.Name.StartsWith(@"Guards") ||
                    assemblyName.Name.StartsWith(@"XamlInspector"))
                {
                    return true;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"Assembly is a dependency, skipping from display: {assembly}");
                }

                return false;
            })
            .Subscribe(
                assembly =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($@"Assembly loaded: {assembly}");
                    }
                    assemblies.Add(assembly);
                })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
