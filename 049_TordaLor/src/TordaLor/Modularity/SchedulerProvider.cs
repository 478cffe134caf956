/*
 * Hands out Rx schedulers by name from a concurrent dictionary that the constructor seeds with the
 * injected background and UI schedulers. For a name it does not hold yet, CreateScheduler starts a
 * dedicated STA background thread and gives it a TaskCompletionSource. On that thread,
 * CreateSchedulerInternal passes the source to InitializeScheduler, while the caller blocks on the
 * task's result. The new scheduler is cached, so later calls with the same name get the same
 * instance.
 */
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using log4net;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;
using DependencyAttribute = Unity.DependencyAttribute;

namespace TordaLor.Modularity
{
    public sealed partial class SchedulerProvider : DisposableReactiveObject, ISchedulerProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SchedulerProvider));

        private readonly IScheduler uiScheduler;

        private readonly ConcurrentDictionary<string, IScheduler> schedulers = new ConcurrentDictionary<string, IScheduler>();

        public SchedulerProvider([Dependency("BackgroundScheduler")] IScheduler backgroundScheduler, [Dependency("UiScheduler")] IScheduler uiScheduler)
        {
            this.uiScheduler = uiScheduler;

            backgroundScheduler.ArgumentNotNull(nameof(backgroundScheduler));
            uiScheduler.ArgumentNotNull(nameof(uiScheduler));
            
            // Because these two names are registered here, GetOrCreate returns the injected
            // instances for them instead of spawning threads.
            schedulers[WellKnownSchedulers.Background] = backgroundScheduler;
            schedulers[WellKnownSchedulers.UI] = uiScheduler;
        }

        /// <summary>
        /// Synchronized locks this instance, so calls run one at a time and the GetOrAdd factory
        /// runs at most once for each missing name; other callers wait while a thread is being set
        /// up.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IScheduler GetOrCreate(string name)
        {
            Log.Debug($"[{name}] Get or create scheduler");
            return schedulers.GetOrAdd(name, CreateScheduler);
        }

        private static IScheduler CreateScheduler(string name)
        {
            name.ArgumentNotNull(nameof(name));
            Log.Debug($"[{name}] Creating new scheduler using WPF Dispatcher");
            var result = new TaskCompletionSource<IScheduler>();

            var thread = new Thread(CreateSchedulerInternal)
            {
                Name = $"Scheduler_{name}",
                IsBackground = true,
            };

            // The apartment state must be set before Start, and WPF dispatcher work needs an STA
            // thread.
            thread.SetApartmentState(ApartmentState.STA);
            Log.Debug($"[{name}] Starting thread");
            thread.Start(result);
            // Blocks until the new thread completes the source with its scheduler.
            return result.Task.Result;
        }

        private static void CreateSchedulerInternal(object taskCompletionSource)
        {
            if (taskCompletionSource is TaskCompletionSource<IScheduler> source)
            {
                InitializeScheduler(source);
            }
            else
            {
                Log.Debug($"Not a TaskCompletionSource<IScheduler>: {taskCompletionSource}");
            }
        }

        private static void LogHookEvent(string eventName, DispatcherHookEventArgs args)
        {
            // Skips building the interpolated message when debug logging is off.
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{eventName}] Operation: {args.Operation.Priority} {args.Operation.Status} {args.Operation.Task}");
            }
        }
    }
}
