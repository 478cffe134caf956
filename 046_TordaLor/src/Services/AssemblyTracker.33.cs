/*
 * Keeps a reactive list of the current application domain's assemblies whose names start with one
 * of two resolved prefixes. A deferred snapshot of the already-loaded assemblies is concatenated
 * with the AssemblyLoad event stream, so existing assemblies arrive first and later loads follow.
 * Each assembly passes the prefix filter before it is appended to the list exposed through
 * Assemblies. The subscription is added to Anchors.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<System.Reflection.Assembly> assemblies = new ReactiveList<System.Reflection.Assembly>();

        public AssemblyTracker()
        {
            var currentAppDomain = System.AppDomain.CurrentDomain;
            // Appends the domain's friendly name to the log suffix, so every later message from
            // this tracker names its domain.
            Log.AddSuffix(StringResolver.GetString(27164) + currentAppDomain.FriendlyName);
            Log.Info($"{StringResolver.GetString(27142)}{new { CurrentDomain = currentAppDomain, Id = currentAppDomain.Id, BaseDirectory = currentAppDomain.BaseDirectory, IsFullyTrusted = currentAppDomain.IsFullyTrusted, MonitoringTotalAllocatedMemorySize = currentAppDomain.MonitoringTotalAllocatedMemorySize, MonitoringTotalProcessorTime = currentAppDomain.MonitoringTotalProcessorTime }}");
            // Defer runs GetAssemblies at subscription time rather than when the observable is
            // built.
            var assembliesObservable = System.Reactive.Linq.Observable.Defer(() => currentAppDomain.GetAssemblies().ToObservable());
            // The handler is attached to AssemblyLoad only when subscribed and is detached when
            // the subscription is disposed.
            var assemblyLoadingObservable = System.Reactive.Linq.Observable.FromEventPattern<System.AssemblyLoadEventHandler, System.AssemblyLoadEventArgs>(
                    x => currentAppDomain.AssemblyLoad += x,
                    x => currentAppDomain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly);
            System.Reactive.Linq.Observable.Concat(assembliesObservable, assemblyLoadingObservable)
                .Where(x =>
                {
                    var assemblyName = x.GetName();
                    // StartsWith(string) here is case-sensitive and culture-sensitive; an assembly
                    // matching neither prefix is dropped and only logged.
                    if (assemblyName.Name.StartsWith(StringResolver.GetString(27307)) || assemblyName.Name.StartsWith(StringResolver.GetString(27302)))
                    {
                        return true;
                    }
                    // The check avoids formatting debug strings when debug logging is off.
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringResolver.GetString(27275)}{x}");
                    }
                    return false;
                })
                .Subscribe(x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringResolver.GetString(28018)}{x}");
                    }
                    // For assemblies loaded later, this runs on the thread that raised
                    // AssemblyLoad.
                    assemblies.Add(x);
                })
                .AddTo(Anchors);
        }

        public TordaLor.Scaffolding.IReadOnlyReactiveList<System.Reflection.Assembly> Assemblies => assemblies;
    }
}
