using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Logging;

namespace LorraLia.Web.Data.Services
{
    /// <summary>
    /// What a concrete storage supplies: the scope factory that queued requests take their contexts
    /// from, and the context used outside the queue (transactions and Context).
    /// </summary>
    public abstract partial class EntityFrameworkStorageBase
    {
        protected abstract IServiceScopeFactory ServiceFactory { get; }

        protected abstract ApplicationDbContext GetApplicationDbContext();

        /// <summary>
        /// Owns its context: the database transaction starts with it, and disposing it disposes
        /// both. Disposing without Commit rolls the changes back.
        /// </summary>
        private sealed class StorageTransaction : IStorageTransaction
        {
            private readonly ApplicationDbContext context;
            private readonly IFluentLog log;
            private readonly IScheduler disposalScheduler;
            private readonly IDbContextTransaction transaction;

            public StorageTransaction(ApplicationDbContext context, IFluentLog log, IScheduler disposalScheduler)
            {
                this.context = context;
                this.log = log;
                this.disposalScheduler = disposalScheduler;
                transaction = context.Database.BeginTransaction();
            }

            public async Task Commit()
            {
                await context.SaveChangesAsync();
                await transaction.CommitAsync();
                log.Debug($"Transaction {transaction.TransactionId} committed");
            }

            public async Task Rollback()
            {
                await transaction.RollbackAsync();
                log.Debug($"Transaction {transaction.TransactionId} rolled back");
            }

            public void Dispose()
            {
                transaction.Dispose();
                disposalScheduler.Schedule(context.Dispose);
            }
        }

        /// <summary>
        /// Runs each action at once on the calling thread, without queueing or timers.
        /// </summary>
        private sealed class NullScheduler : IScheduler
        {
            public DateTimeOffset Now => DateTimeOffset.Now;

            public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
            {
                return action(this, state);
            }

            public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                return action(this, state);
            }

            public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                return action(this, state);
            }
        }
    }
}
