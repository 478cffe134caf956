/*
 * Keeps a reactive list of the loaded assemblies whose names match a fixed set of prefixes. The
 * constructor logs details of the current AppDomain, replays the assemblies already loaded, then
 * follows later AssemblyLoad events. Each assembly passes the name filter before it is appended to
 * the list exposed as Assemblies.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Reflection;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<Assembly> assemblies = new();

        public AssemblyTracker()
        {
            var currentDomain = AppDomain.CurrentDomain;
            Log.AddSuffix($"AppDomain [{currentDomain.FriendlyName}]");
            Log.Info($"AppDomain activated - {new { currentDomain, currentDomain.Id, currentDomain.BaseDirectory, currentDomain.IsFullyTrusted, currentDomain.MonitoringTotalAllocatedMemorySize, currentDomain.MonitoringTotalProcessorTime }}");

            // Defer takes the GetAssemblies snapshot at subscription time rather than when the
            // pipeline is built.
            var currentAssemblies = Observable.Defer(() => currentDomain.GetAssemblies().ToObservable());
            var newAssembly = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                    e => currentDomain.AssemblyLoad += e,
                    e => currentDomain.AssemblyLoad -= e)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Concat hooks AssemblyLoad only after the whole snapshot has been replayed, so
            // already loaded assemblies are added first; the subscription is kept in Anchors.
            currentAssemblies.Concat(newAssembly)
                .Where(x =>
                {
                    var name = x.GetName();
                    // Only names starting with TordaLor, PoeWpf or ExileCore are kept; the match
                    // is a case-sensitive culture-aware prefix test, so near-miss names are logged
                    // and dropped.
                    if (!name.Name.StartsWith("TordaLor") && !name.Name.StartsWith("PoeWpf") &&
                        !name.Name.StartsWith("ExileCore"))
                    {
                        Log.Debug($"Skipping assembly from tracker {x}");
                        return false;
                    }

                    return true;
                })
                .Subscribe(x =>
                {
                    Log.Debug($"Adding tracked assembly {x}");
                    assemblies.Add(x);
                })
                .AddTo(Anchors);
        }

        /// <summary>
        /// Read-only view of the tracked list, which grows on whichever thread raised AssemblyLoad.
        /// </summary>
        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
    }
}
