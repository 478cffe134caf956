/*
 * Keeps a growing list of the assemblies in the current application domain: those already loaded
 * when the tracker is built, followed by each one loaded later. Both sources feed one filtered
 * subscription that appends to the list, and that subscription is tied to Anchors, so disposing
 * the tracker stops further additions.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<Assembly> assembliesReactive;

        public AssemblyTracker()
        {
            assembliesReactive = new ReactiveList<Assembly>();
            var appDomain = AppDomain.CurrentDomain;
            Log.AddSuffix(EmbeddedStringTable.GetString(25104) + appDomain.FriendlyName);
            Log.Info($"{EmbeddedStringTable.GetString(25585)}{new AppDomainInfo<AppDomain, int, string, bool, long, TimeSpan>(appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime)}");
                
            // Defer postpones the GetAssemblies call until subscription, which happens at the end
            // of this constructor.
            var originalItems = Observable
                .Defer(() => appDomain.GetAssemblies().ToObservable());
            var assemblyLoadedObservable = Observable
                .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => appDomain.AssemblyLoad += x, x => appDomain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Concat begins listening for load events only after the initial snapshot has been
            // fully emitted.
            originalItems
                .Concat(assemblyLoadedObservable)
                .Where(x =>
                {
                    var assemblyName = x.GetName();
                    // Assemblies whose name starts with either table prefix are dropped and logged
                    // at debug level; all others pass through.
                    if (!assemblyName.Name.StartsWith(EmbeddedStringTable.GetString(26293))
                        && !assemblyName.Name.StartsWith(EmbeddedStringTable.GetString(30739)))
                    {
                        return true;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{EmbeddedStringTable.GetString(31145)}{x}");
                    }

                    return false;
                })
                .Subscribe(x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{EmbeddedStringTable.GetString(31068)}{x}");
                    }

                    // For load events this runs on whichever thread raised AssemblyLoad.
                    assembliesReactive.Add(x);
                })
                .AddTo(Anchors);
        }

        public IReadOnlyReactiveList<Assembly> Assemblies => assembliesReactive;
    }
}
