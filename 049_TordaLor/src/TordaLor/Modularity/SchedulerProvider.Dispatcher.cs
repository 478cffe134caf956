using System.Reactive.Concurrency;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace TordaLor.Modularity
{
    public sealed partial class SchedulerProvider
    {
        /// <summary>
        /// Runs on the new thread: gives the source a scheduler over this thread's dispatcher, then
        /// runs the dispatcher loop until it is shut down.
        /// </summary>
        private static void InitializeScheduler(TaskCompletionSource<IScheduler> source)
        {
            var dispatcher = Dispatcher.CurrentDispatcher;
            dispatcher.Hooks.OperationPosted += (_, args) => LogHookEvent(nameof(DispatcherHooks.OperationPosted), args);
            dispatcher.Hooks.OperationAborted += (_, args) => LogHookEvent(nameof(DispatcherHooks.OperationAborted), args);
            source.SetResult(new SynchronizationContextScheduler(new DispatcherSynchronizationContext(dispatcher)));
            Dispatcher.Run();
        }
    }
}
