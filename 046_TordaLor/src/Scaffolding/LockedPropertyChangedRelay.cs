/*
 * Raises PropertyChanged for a sender to its handlers in subscription order, while allowing
 * handlers to subscribe or unsubscribe from any thread, even mid-raise. A concurrent dictionary
 * maps each handler to its entry and drops duplicate subscriptions, and a linked list guarded by a
 * reader-writer lock keeps the order. Unsubscribe only flags the entry as deleted. The next raise
 * that reaches a flagged entry unlinks it under the write lock and records the following node, so
 * a raise already standing on it can continue. Handlers run outside both locks.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace TordaLor.Scaffolding;

internal sealed class LockedPropertyChangedRelay : IPropertyChangedRelay
{
    private readonly object sender;
    /// <summary>
    /// Keyed by delegate equality, so subscribing an equal delegate twice is detected as a
    /// duplicate.
    /// </summary>
    private readonly ConcurrentDictionary<PropertyChangedEventHandler, SubscriptionEntry> handlerInfoCache = new();
    private readonly LinkedList<SubscriptionEntry> list = new();
    private readonly ReaderWriterLockSlim locker = new();

    public LockedPropertyChangedRelay(object sender) =>
        this.sender = sender;

    /// <summary>
    /// Entries that are flagged but not yet unlinked still count here, so a raise may run and find
    /// nothing to call.
    /// </summary>
    public bool IsEmpty => list.Count <= 0;

    [DebuggerStepThrough]
    public void Subscribe(PropertyChangedEventHandler onPropertyChanged)
    {
        var handlerInfo = new SubscriptionEntry(onPropertyChanged);
        // If the handler already has an entry, TryAdd fails and the call does nothing, so a
        // handler is never listed twice.
        if (!handlerInfoCache.TryAdd(onPropertyChanged, handlerInfo))
            return;

        locker.EnterWriteLock();
        try
        {
            list.AddLast(handlerInfo);
        }
        finally
        {
            locker.ExitWriteLock();
        }
    }

    [DebuggerStepThrough]
    public void Unsubscribe(PropertyChangedEventHandler onPropertyChanged)
    {
        // Look up the handler's entry
        if (!handlerInfoCache.TryRemove(onPropertyChanged, out var handlerInfo))
            return;

        // Mark this handler as deleted so we skip over it while invoking
        lock (handlerInfo)
        {
            // The node stays linked until a raise passes over it and unlinks it.
            handlerInfo.IsDeleted = true;
        }
    }

    [DebuggerStepThrough]
    public void RaisePropertyChanged(string propertyName)
    {
        if (IsEmpty)
            return;

        var args = new PropertyChangedEventArgs(propertyName);

        SubscriptionEntry currentHandlerInfo = null;
        try
        {
            locker.EnterReadLock();
            LinkedListNode<SubscriptionEntry> current;
            try
            {
                // Only reading the head needs the lock. It is released before any handler runs, so
                // handlers can subscribe without deadlocking.
                current = list.First;
            }
            finally
            {
                locker.ExitReadLock();
            }

            while (current != null)
            {
                locker.EnterReadLock();
                currentHandlerInfo = current.Value;
                LinkedListNode<SubscriptionEntry> next;
                try
                {
                    // A null List means another raise already unlinked this node, so its Next is
                    // gone. The successor saved at unlink time is used instead.
                    next = current.List != null ? current.Next : currentHandlerInfo.NextAfterRemoval;
                }
                finally
                {
                    locker.ExitReadLock();
                }

                PropertyChangedEventHandler action;
                var handlerInfo = currentHandlerInfo;
                // Locking the entry makes the deleted check and the unlink atomic with respect to
                // Unsubscribe and other raises. IsDeletedFromList stops a second raise from
                // removing a node that is no longer in the list.
                lock (handlerInfo)
                {
                    if (currentHandlerInfo.IsDeleted)
                    {
                        action = null;
                        if (!currentHandlerInfo.IsDeletedFromList)
                        {
                            locker.EnterWriteLock();
                            try
                            {
                                // Remove handler from the list.
                                currentHandlerInfo.NextAfterRemoval = current.Next;
                                list.Remove(current);
                                currentHandlerInfo.IsDeletedFromList = true;
                            }
                            finally
                            {
                                locker.ExitWriteLock();
                            }
                        }
                    }
                    else
                    {
                        action = currentHandlerInfo.Action;
                    }
                }

                // Call the handler.
                action?.Invoke(sender, args);

                current = next;
            }
        }
        catch
        {
            // Releases any list lock this thread still holds before rethrowing the same exception.
            // A throwing handler therefore ends the raise, and later handlers are not called.
            if (locker.IsReadLockHeld)
                locker.ExitReadLock();
            if (locker.IsWriteLockHeld)
                locker.ExitWriteLock();
                
            if (currentHandlerInfo != null)
            {
                if (Monitor.IsEntered(currentHandlerInfo))
                    Monitor.Exit(currentHandlerInfo);
            }

            throw;
        }
    }

    /// <summary>
    /// Per-subscription record. IsDeleted is set by Unsubscribe, while IsDeletedFromList and
    /// NextAfterRemoval are set by the raise that unlinks the node.
    /// </summary>
    private sealed class SubscriptionEntry
    {
        public SubscriptionEntry(PropertyChangedEventHandler action)
        {
            Action = action;
        }

        public PropertyChangedEventHandler Action { get; }

        public bool IsDeleted { get; set; }

        public bool IsDeletedFromList { get; set; }

        public LinkedListNode<SubscriptionEntry> NextAfterRemoval { get; set; }
    }
}
