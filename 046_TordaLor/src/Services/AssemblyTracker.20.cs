/*
 * Keeps a live list of the assemblies in the current application domain: the constructor logs
 * domain details, tags the log with the domain name, then subscribes to the domain's existing
 * assemblies followed by every later load event, drops names matching three excluded prefixes and
 * adds the rest to the list exposed through Assemblies.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<System.Reflection.Assembly> loadedAssemblies = new();

        public AssemblyTracker()
        {
            var domain = AppDomain.CurrentDomain;
            Log.Info($"{ResourceStrings.GetString(16595)}{new AppDomainInfo<AppDomain, int, string, bool, long, TimeSpan>(domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime)}");
            Log.AddSuffix(ResourceStrings.GetString(16396) + domain.FriendlyName);

            // Defer postpones the GetAssemblies call until subscription, and Concat switches to
            // the AssemblyLoad event only after that existing set has been fully replayed.
            var currentDomainAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
            var loadDeltaDomainAssemblies = Observable
                .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly);

            currentDomainAssemblies
                .Concat(loadDeltaDomainAssemblies)
                .Where(x =>
                {
                    var assemblyName = x.GetName();
                    // A name starting with any of the three resource prefixes is rejected;
                    // rejections are logged only when debug logging is on.
                    bool isMatch = !(assemblyName.Name.StartsWith(ResourceStrings.GetString(23484)) || assemblyName.Name.StartsWith(ResourceStrings.GetString(23456)) || assemblyName.Name.StartsWith(ResourceStrings.GetString(22658)));
                    if (!isMatch && Log.IsDebugEnabled)
                    {
                        Log.Debug($"{ResourceStrings.GetString(22731)}{x}");
                    }
                    return isMatch;
                })
                .Do(x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{ResourceStrings.GetString(24096)}{x}");
                    }
                })
                .Subscribe(x => loadedAssemblies.Add(x))
                .AddTo(Anchors);
        }

        public IReadOnlyReactiveList<System.Reflection.Assembly> Assemblies => loadedAssemblies;
    }
}
