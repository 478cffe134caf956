using System.Collections.Concurrent;
using System.Reactive.Concurrency;

namespace TordaLor.Modularity
{
    public sealed partial class SchedulerProvider
    {
        private static readonly ConcurrentDictionary<string, IScheduler> UnsafeSchedulers = new();

        /// <summary>
        /// A scheduler on a dispatcher thread of its own, one per type T, made without the container
        /// (e.g. for field initializers of view models that the container does not create).
        /// </summary>
        public static IScheduler GetOrCreateSchedulerUnsafe<T>()
        {
            return UnsafeSchedulers.GetOrAdd(typeof(T).Name, CreateScheduler);
        }
    }
}
