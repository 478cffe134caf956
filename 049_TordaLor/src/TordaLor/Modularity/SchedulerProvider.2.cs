/*
 * Keeps a thread-safe registry of Rx schedulers keyed by name, seeded with the background and UI
 * schedulers that Unity injects. GetOrCreate returns a registered scheduler or makes one on a new
 * dedicated thread. CreateScheduler starts that thread with a TaskCompletionSource,
 * RunSchedulerThread passes the source to StartDispatcher, and the caller blocks until a scheduler
 * is set on it. The remaining handlers format Dispatcher hook events for debug logging.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using log4net;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Modularity
{
    internal sealed partial class SchedulerProvider : DisposableReactiveObject, ISchedulerProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SchedulerProvider));
        private readonly IScheduler uiScheduler;
        private readonly ConcurrentDictionary<string, IScheduler> schedulers = new ConcurrentDictionary<string, IScheduler>();

        public SchedulerProvider([Dependency("BackgroundScheduler")] IScheduler backgroundScheduler, [Dependency("UiScheduler")] IScheduler uiScheduler)
        {
            this.uiScheduler = uiScheduler;
            Guard.ArgumentNotNull(backgroundScheduler, StringTable.GetString(44683));
            Guard.ArgumentNotNull(uiScheduler, StringTable.GetString(44799));
            schedulers[StringTable.GetString(44771)] = backgroundScheduler;
            schedulers[StringTable.GetString(44767)] = uiScheduler;
        }

        /// <summary>
        /// Synchronized locks on this instance for the whole call, so two callers asking for the
        /// same new name cannot both run CreateScheduler, which GetOrAdd alone does not prevent.
        /// The lock stays held while the new thread starts up.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IScheduler GetOrCreate(string name)
        {
            Log.Debug((object)(StringTable.GetString(44739) + name + StringTable.GetString(44749)));
            return schedulers.GetOrAdd(name, new Func<string, IScheduler>(CreateScheduler));
        }

        private IScheduler CreateScheduler(string name)
        {
            Guard.ArgumentNotNull(name, StringTable.GetString(44583));
            Log.Debug((object)(StringTable.GetString(44588) + name + StringTable.GetString(44590)));
            TaskCompletionSource<IScheduler> taskCompletionSource = new TaskCompletionSource<IScheduler>();
            // The thread's background flag and apartment state come from the int32 section of
            // ResourceTable. SetApartmentState has to run before Start, or it throws.
            Thread thread = new Thread(new ParameterizedThreadStart(RunSchedulerThread))
            {
                Name = StringTable.GetString(44544) + name,
                IsBackground = ResourceTable.GetInt32(4) != 0
            };
            thread.SetApartmentState((ApartmentState)ResourceTable.GetInt32(0));
            Log.Debug((object)(StringTable.GetString(44588) + name + StringTable.GetString(44556)));
            thread.Start(taskCompletionSource);
            // Blocks until the completion source is set; if the source is faulted, the failure
            // surfaces here as an AggregateException.
            return taskCompletionSource.Task.Result;
        }

        /// <summary>
        /// Any state other than a TaskCompletionSource is only logged, and the thread then ends.
        /// </summary>
        private void RunSchedulerThread(object state)
        {
            if (state is TaskCompletionSource<IScheduler> taskCompletionSource)
            {
                StartDispatcher(taskCompletionSource);
                return;
            }
            Log.Debug((object)string.Format(StringTable.GetString(44669), state));
        }

        private void LogHookEvent(string eventName, DispatcherHookEventArgs eventArgs)
        {
            // Checking IsDebugEnabled first skips building the arguments when debug logging is
            // off. The array size and slot positions come from ResourceTable and must line up with
            // the placeholders in the format string.
            if (Log.IsDebugEnabled)
            {
                ILog ilog = Log;
                string format = StringTable.GetString(44955);
                object[] args = new object[ResourceTable.GetInt32(6)];
                args[ResourceTable.GetInt32(0)] = eventName;
                args[ResourceTable.GetInt32(4)] = eventArgs.Operation.Priority;
                args[ResourceTable.GetInt32(3)] = eventArgs.Operation.Status;
                args[ResourceTable.GetInt32(7)] = eventArgs.Operation.Task;
                ilog.Debug((object)string.Format(format, args));
            }
        }

        /// <summary>
        /// Each handler below only supplies its own label to LogHookEvent.
        /// </summary>
        private void OnOperationStarted(EventPattern<DispatcherHookEventArgs> eventPattern)
        {
            LogHookEvent(StringTable.GetString(45035), eventPattern.EventArgs);
        }

        private void OnOperationPriorityChanged(EventPattern<DispatcherHookEventArgs> eventPattern)
        {
            LogHookEvent(StringTable.GetString(44996), eventPattern.EventArgs);
        }

        private void OnOperationAborted(EventPattern<DispatcherHookEventArgs> eventPattern)
        {
            LogHookEvent(StringTable.GetString(44861), eventPattern.EventArgs);
        }

        private void OnPriorityChangeHook(EventPattern<DispatcherHookEventArgs> eventPattern)
        {
            LogHookEvent(StringTable.GetString(44846), eventPattern.EventArgs);
        }

        private void OnOperationPosted(EventPattern<DispatcherHookEventArgs> eventPattern)
        {
            LogHookEvent(StringTable.GetString(44807), eventPattern.EventArgs);
        }
    }
}
