/*
 * Two ways for an owner object to keep PropertyChanged handlers and raise the event. The first
 * stores each handler once, in a dictionary for lookup and a linked list for call order. Removing
 * a handler only flags its entry, and the next raise unlinks it while walking the list. The
 * reader-writer lock is held only while node links are read or changed, so handlers run with no
 * lock held. The second keeps an immutable multicast delegate and swaps it atomically, so it needs
 * no lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace TordaLor.Scaffolding
{
    internal sealed class PropertyChangedHandlerList : IPropertyChangedNotifier 
    {
        /// <summary>
        /// Keys use delegate equality, so a handler with the same target and method as one already
        /// stored is registered only once.
        /// </summary>
        private readonly ConcurrentDictionary<PropertyChangedEventHandler, HandlerEntry> delegates = new();
        /// <summary>
        /// Holds entries in registration order and is guarded by rwLock; nodes leave it only during
        /// a raise.
        /// </summary>
        private readonly LinkedList<HandlerEntry> delegatesList = new();
        private readonly ReaderWriterLockSlim rwLock = new();

        private readonly object Owner;

        public PropertyChangedHandlerList(object owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Read without the lock, and flagged entries still count until a raise unlinks them.
        /// </summary>
        public bool IsEmpty => delegatesList.Count <= 0;

        [DebuggerStepThrough]
        public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            var handlerInternal = new HandlerEntry(handler);
            // The dictionary insert is the duplicate check, so only the first of several
            // concurrent adds appends a node.
            if (!delegates.TryAdd(handler, handlerInternal))
            {
                return;
            }

            rwLock.EnterWriteLock();
            try
            {
                delegatesList.AddLast(handlerInternal);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        [DebuggerStepThrough]
        public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            // Only the flag is set here; the node stays linked until a raise reaches it. Re-adding
            // the same handler later creates a new entry and a new node.
            if (!delegates.TryRemove(handler, out var handlerInternal))
            {
                return;
            }

            {
                // Taking the entry's monitor pairs with the raise loop, which reads the flag and
                // decides whether to unlink under the same monitor.
                lock (handlerInternal)
                {
                    handlerInternal.IsDeleted = true;
                }
            }
        }

        [DebuggerStepThrough]
        public void RaisePropertyChanged(string propertyName)
        {
            if (IsEmpty)
            {
                return;
            }

            var args = new PropertyChangedEventArgs(propertyName);
            HandlerEntry prevHandler = null;
            try
            {
                // The read lock is taken per step rather than for the whole walk. A handler can
                // then add a handler, which needs the write lock, without this thread still
                // holding the read lock.
                rwLock.EnterReadLock();
                LinkedListNode<HandlerEntry> delegateHandle;
                try
                {
                    delegateHandle = delegatesList.First;
                }
                finally
                {
                    rwLock.ExitReadLock();
                }

                while (delegateHandle != null)
                {
                    rwLock.EnterReadLock();
                    prevHandler = delegateHandle.Value;
                    LinkedListNode<HandlerEntry> nextRef;
                    try
                    {
                        // Next is read before the node may be removed, because LinkedList.Remove
                        // clears the node's links.
                        // A node already unlinked by another raise has no links left, so the
                        // successor recorded when it was unlinked is used instead.
                        nextRef = delegateHandle.List != null ? delegateHandle.Next : prevHandler.NextAfterRemoval;
                    }
                    finally
                    {
                        rwLock.ExitReadLock();
                    }

                    PropertyChangedEventHandler action;
                    lock (prevHandler)
                    {
                        // The first raise to meet a flagged entry unlinks it. IsDeletedFromList
                        // keeps a later raise from removing the same node again.
                        if (prevHandler.IsDeleted)
                        {
                            action = null;
                            if (!prevHandler.IsDeletedFromList)
                            {
                                rwLock.EnterWriteLock();
                                try
                                {
                                    // Saved before Remove, because Remove clears the node's Next.
                                    prevHandler.NextAfterRemoval = delegateHandle.Next;
                                    delegatesList.Remove(delegateHandle);
                                    prevHandler.IsDeletedFromList = true;
                                }
                                finally
                                {
                                    rwLock.ExitWriteLock();
                                }
                            }
                        }
                        else
                        {
                            action = prevHandler.Action;
                        }
                    }

                    // Called outside every lock. A handler removed after its action was read here
                    // still receives this one call.
                    action?.Invoke(Owner, args);
                    delegateHandle = nextRef;
                }
            }
            catch
            {
                // Releases only locks the current thread still holds before rethrowing, so the
                // list is not left locked after an exception.
                if (rwLock.IsReadLockHeld)
                {
                    rwLock.ExitReadLock();
                }

                if (rwLock.IsWriteLockHeld)
                {
                    rwLock.ExitWriteLock();
                }

                // IsEntered checks the current thread only, so a monitor held by another raise is
                // not released.
                if (prevHandler != null && Monitor.IsEntered(prevHandler))
                {
                    Monitor.Exit(prevHandler);
                }
                throw;
            }
        }

        /// <summary>
        /// Per-handler state; the instance itself is the monitor that guards both flags.
        /// </summary>
        private sealed class HandlerEntry
        {
            private readonly PropertyChangedEventHandler action;
            private bool isDeleted;

            private bool isDeletedFromList;

            public HandlerEntry(PropertyChangedEventHandler action)
            {
                this.action = action;
            }

            public PropertyChangedEventHandler Action => action;

            /// <summary>
            /// Lets a raise that is already holding this node continue past it after another raise
            /// has unlinked it.
            /// </summary>
            public LinkedListNode<HandlerEntry> NextAfterRemoval { get; set; }

            public bool IsDeleted
            {
                get => isDeleted;
                set => isDeleted = value;
            }

            public bool IsDeletedFromList
            {
                get => isDeletedFromList;
                set => isDeletedFromList = value;
            }
        }
    }

    /// <summary>
    /// Each change builds a new delegate and publishes it with CompareExchange. Unlike the list
    /// above, adding the same handler twice makes it run twice.
    /// </summary>
    internal sealed class LockFreePropertyChangedEvent : IPropertyChangedNotifier 
    {
        private PropertyChangedEventHandler Delegates;
        private readonly object Owner;

        public LockFreePropertyChangedEvent(object owner)
        {
            Owner = owner;
        }

        public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            PropertyChangedEventHandler prev;
            PropertyChangedEventHandler next;

            do
            {
                prev = Delegates;
                next = (PropertyChangedEventHandler) Delegate.Combine(prev, handler);
            } while (prev != Interlocked.CompareExchange(ref Delegates, next, prev));
        }

        public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            PropertyChangedEventHandler prev;
            PropertyChangedEventHandler next;

            do
            {
                prev = Delegates;
                // Delegate.Remove takes out the last matching occurrence. An absent handler leaves
                // the delegate unchanged, and the exchange still succeeds.
                next = (PropertyChangedEventHandler) Delegate.Remove(prev, handler);
            } while (prev != Interlocked.CompareExchange(ref Delegates, next, prev));
        }

        public void RaisePropertyChanged(string propertyName)
        {
            // The local copy means a concurrent removal that sets the field to null cannot cause a
            // null call between the check and the invoke.
            var propertyListeners = Delegates;
            if (propertyListeners == null)
            {
                return;
            }

            propertyListeners(Owner, new PropertyChangedEventArgs(propertyName));
        }
    }
}
