/*
 * Keeps a live list of the assemblies in the current application domain, skipping any whose name
 * starts with either of two prefixes read from ResourceStrings. The constructor subscribes once to
 * a stream that first yields the assemblies already loaded and then follows AssemblyLoad events.
 * Each accepted assembly is appended to the list that Assemblies exposes. The subscription is
 * registered with Anchors, and ending it removes the AssemblyLoad handler.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> knowntAssemblies = new();

    public AssemblyTracker()
    {
        AppDomain appDomain;
        // appDomain is assigned inside the anonymous object, so the log suffix and both streams
        // below use the same domain reference.
        Log.Info(
            $"[AssemblyTracker] Assembly tracking was started" +
            $"\n\t{new
            {
                appDomain = appDomain = AppDomain.CurrentDomain,
                appDomain.Id,
                appDomain.BaseDirectory,
                appDomain.IsFullyTrusted,
                appDomain.MonitoringTotalAllocatedMemorySize,
                appDomain.MonitoringTotalProcessorTime
            }}");
        Log.AddSuffix($"[AssemblyTracker] Domain: {appDomain.FriendlyName}");
        // Defer delays GetAssemblies until Subscribe runs, so the snapshot is taken at
        // subscription time, not when the observable is built.
        IObservable<Assembly> observable = Observable.Defer(() => ((IEnumerable<Assembly>)appDomain.GetAssemblies()).ToObservable());
        IObservable<Assembly> observable2 = Observable.Select(Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(delegate(AssemblyLoadEventHandler handler)
        {
            appDomain.AssemblyLoad += handler;
        }, delegate(AssemblyLoadEventHandler handler)
        {
            appDomain.AssemblyLoad -= handler;
        }), (EventPattern<AssemblyLoadEventArgs> x) => x.EventArgs.LoadedAssembly);
        // Concat subscribes to the load events only after the snapshot sequence completes, so
        // assemblies already loaded are added before newly loaded ones.
        Observable.Where(Observable.Concat(observable, observable2), delegate(Assembly x)
        {
            AssemblyName assemblyName = x.GetName();
            if (assemblyName.Name.StartsWith(ResourceStrings.GetString(31392)) || assemblyName.Name.StartsWith(ResourceStrings.GetString(31440)))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(
                        $"[AssemblyTracker.AddTo] Skipping assembly tracking due to naming mismatch: [{x}]");
                }

                return false;
            }
            return true;
        }).Subscribe(delegate(Assembly x)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(
                    $"[AssemblyTracker.AddTo] Added assembly to collection: [{x}]");
            }

            knowntAssemblies.Add(x);
        }).AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => knowntAssemblies;
}
