/*
 * Collects into a reactive list the current application domain's assemblies whose simple names
 * start with either of two resource-string prefixes. The constructor logs details of the domain
 * and then subscribes to the assemblies already loaded, followed by every later AssemblyLoad
 * event. Each assembly passes through the prefix filter, and the ones that match are appended. The
 * subscription is added to Anchors, and disposing it removes the AssemblyLoad handler.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

        public AssemblyTracker()
        {
            var domain = AppDomain.CurrentDomain;

            // Tags every later message from this logger with the domain's friendly name.
            Log.AddSuffix(StringResources.GetString(18267) + domain.FriendlyName);
            // Concatenating an anonymous object uses its generated ToString, which writes each
            // property name and value in the form "{ Id = ..., ... }".
            Log.Info(StringResources.GetString(18358) + new {
                AppDomain = domain,
                Id = domain.Id,
                BaseDirectory = domain.BaseDirectory,
                IsFullyTrusted = domain.IsFullyTrusted,
                MonitoringTotalAllocatedMemorySize = domain.MonitoringTotalAllocatedMemorySize,
                MonitoringTotalProcessorTime = domain.MonitoringTotalProcessorTime
            });

            // Defer postpones GetAssemblies until subscription, so the snapshot is taken when
            // Concat starts rather than when this line runs.
            var alreadyLoadedAssemblies = Observable.Defer(() =>
            {
                return domain.GetAssemblies()
                    .ToObservable();
            });
            var onAssemblyLoadedEvent = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                    ev => domain.AssemblyLoad += ev,
                    ev => domain.AssemblyLoad -= ev)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Concat replays the snapshot to completion before it attaches the AssemblyLoad
            // handler, so existing assemblies are added before newly loaded ones.
            alreadyLoadedAssemblies.Concat(onAssemblyLoadedEvent)
                .Where(assembly =>
                {
                    var assemblyName = assembly.GetName();
                    // This is a case-sensitive prefix test on the simple name, and an assembly
                    // matching either prefix is kept.
                    var isWhitelisted = assemblyName.Name.StartsWith(StringResources.GetString(18000)) || assemblyName.Name.StartsWith(StringResources.GetString(18101));
                    if (!isWhitelisted)
                    {
                        // The check skips building the message string when debug output is off.
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug(StringResources.GetString(16990) + assembly);
                        }

                        return false;
                    }

                    return true;
                })
                .Subscribe(assembly =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(StringResources.GetString(17124) + assembly);
                    }

                    assemblies.Add(assembly);
                })
                .AddTo(Anchors);
        }

        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
    }
}
