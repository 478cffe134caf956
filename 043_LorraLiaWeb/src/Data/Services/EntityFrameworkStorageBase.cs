/*
 * Runs database requests one at a time through a queue. ExecuteAsync wraps each request in a
 * closure that completes a TaskCompletionSource with the request's result or exception.
 * ProcessQueue is started once on the supplied scheduler by the constructor. It takes the closures
 * in the order they were added and gives each one its own service scope and ApplicationDbContext.
 * SaveChangesAsync uses this queue, while BeginTransaction and Context call
 * GetApplicationDbContext directly.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Scaffolding;
using ILogger = TordaLor.Logging.IFluentLog;

namespace LorraLia.Web.Data.Services
{
    public abstract partial class EntityFrameworkStorageBase : DisposableReactiveObjectWithLogger, IEntityFrameworkStorage
    {
        private readonly BlockingCollection<Func<ApplicationDbContext, Task>> actionQueue = new();
        
        protected EntityFrameworkStorageBase(
            ILogger logger,
            IScheduler scheduler) : base(logger)
        {
            // The queue has a single consumer, so queued requests never run at the same time.
            scheduler.Schedule(() => ProcessQueue());
        }

        public Task<IStorageTransaction> BeginTransaction()
        {
            // The transaction gets its own context and a NullScheduler and does not go through the
            // queue.
            var result = new StorageTransaction(GetApplicationDbContext(), Log, new NullScheduler());
            return Task.FromResult<IStorageTransaction>(result);
        }

        public Task SaveChangesAsync()
        {
            return ExecuteAsync(x => x.SaveChangesAsync());
        }

        private async Task ProcessQueue()
        {
            // GetConsumingEnumerable blocks while the queue is empty and yields requests in the
            // order they were added.
            foreach (var handle in actionQueue.GetConsumingEnumerable())
            {
                // The scope and context are disposed after each request, so tracked entities never
                // carry over from one request to the next.
                using var serviceScope = ServiceFactory.CreateScope();
                await using var context = serviceScope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
                
                try
                {
                    await handle(context);
                }
                catch (Exception e)
                {
                    // A failure is logged and the loop moves on, so one bad request does not stop
                    // the consumer.
                    Log.Warn($"[{GetType().Name}] Failed to process database request", e);
                }
            }
        }

        private Task<T> ExecuteAsync<T>(Func<ApplicationDbContext, Task<T>> request)
        {
            var actionCompletionSource = new TaskCompletionSource<T>();
            // The closure passes either the result or the exception to the task that the caller
            // holds.
            actionQueue.Add(async context =>
            {
                try
                {
                    var result = await request(context);
                    actionCompletionSource.SetResult(result);
                }
                catch (Exception e)
                {
                    actionCompletionSource.SetException(e);
                }
            });
            
            return actionCompletionSource.Task;
        }

        public ApplicationDbContext Context => GetApplicationDbContext();
    }
}
