/*
 * Invokes subscribed property-changed handlers in subscription order, with the owner as sender,
 * from a linked list that several threads may change while it is walked. Removal only flags a
 * node; a later raise unlinks it under the write lock. The reader-writer lock guards list links,
 * each node's monitor guards its flags, and handlers run with no lock held.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using System.Collections.Generic;

namespace TordaLor.Scaffolding
{
    internal sealed class PropertyChangedListeners : IPropertyChangedNotifier
    {
        private readonly object owner;
        /// <summary>
        /// Maps each handler to its node; an equal delegate already present makes adding a no-op.
        /// </summary>
        private readonly ConcurrentDictionary<PropertyChangedEventHandler, Subscription> subscriptionsByHandler;
        private readonly LinkedList<Subscription> subscriptions;
        private readonly ReaderWriterLockSlim subscriptionsLock;
        
        public PropertyChangedListeners(object owner)
        {
            subscriptionsByHandler = new ConcurrentDictionary<PropertyChangedEventHandler, Subscription>();
            subscriptions = new LinkedList<Subscription>();
            subscriptionsLock = new ReaderWriterLockSlim();

            this.owner = owner;
        }

        /// <summary>
        /// Counts flagged nodes not yet unlinked too, so it can stay false after all handlers are
        /// removed until a raise unlinks them.
        /// </summary>
        public bool IsEmpty => subscriptions.Count <= 0;

        [DebuggerStepThrough]
        public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            var node = new Subscription(handler);
            // The dictionary decides first, so only one of two concurrent adds of the same handler
            // appends a node.
            if (subscriptionsByHandler.TryAdd(handler, node))
            {
                subscriptionsLock.EnterWriteLock();
                try
                {
                    subscriptions.AddLast(node);
                }
                finally
                {
                    subscriptionsLock.ExitWriteLock();
                }
            }
        }

        [DebuggerStepThrough]
        public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            if (subscriptionsByHandler.TryRemove(handler, out var node))
            {
                lock (node)
                {
                    node.IsDeleted = true;
                }
            }
        }

        [DebuggerStepThrough]
        public void RaisePropertyChanged(string propertyName)
        {
            // Skips allocating event arguments when no node is listed.
            if (IsEmpty)
            {
                return;
            }
            
            var eventArguments = new PropertyChangedEventArgs(propertyName);
            Subscription node = null;
            try
            {
                subscriptionsLock.EnterReadLock();
                LinkedListNode<Subscription> item;
                try
                {
                    item = subscriptions.First;
                }
                finally
                {
                    subscriptionsLock.ExitReadLock();
                }

                while (item != null)
                {
                    subscriptionsLock.EnterReadLock();
                    node = item.Value;
                    LinkedListNode<Subscription> nextItem;
                    try
                    {
                        // If another raise already unlinked this node, its Next is gone, so the
                        // successor saved at unlinking time continues the walk.
                        nextItem = item.List != null ? item.Next : node.NextAfterRemoval;
                    }
                    finally
                    {
                        subscriptionsLock.ExitReadLock();
                    }

                    PropertyChangedEventHandler action;
                    lock (node)
                    {
                        if (!node.IsDeleted)
                        {
                            action = node.Action;
                        }
                        else
                        {
                            action = null;
                            // The flag ensures only the first raise to reach a deleted node
                            // unlinks it and records its successor.
                            if (!node.IsDeletedFromList)
                            {
                                subscriptionsLock.EnterWriteLock();
                                try
                                {
                                    node.NextAfterRemoval = item.Next;
                                    subscriptions.Remove(item);
                                    node.IsDeletedFromList = true;
                                }
                                finally
                                {
                                    subscriptionsLock.ExitWriteLock();
                                }
                            }
                        }
                    }

                    if (action != null)
                    {
                        action(owner, eventArguments);
                    }
                    
                    // The successor was fixed before the handler ran; if this was the last node,
                    // nodes the handler appends are left for later raises.
                    item = nextItem;
                }
            }
            catch
            {
                // Releases whatever lock or node monitor this thread still holds, then rethrows,
                // so a throwing handler stops delivery to the rest.
                if (subscriptionsLock.IsReadLockHeld) subscriptionsLock.ExitReadLock();
                if (subscriptionsLock.IsWriteLockHeld) subscriptionsLock.ExitWriteLock();

                if (node != null)
                {
                    if (Monitor.IsEntered(node))
                    {
                        Monitor.Exit(node);
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// A list entry for one handler; IsDeleted marks unsubscription, IsDeletedFromList marks
        /// unlinking, and NextAfterRemoval keeps the walk going for raises positioned on it.
        /// </summary>
        private sealed class Subscription
        {
            private readonly PropertyChangedEventHandler action;

            public Subscription(PropertyChangedEventHandler action)
            {
                this.action = action;
            }

            public PropertyChangedEventHandler Action => action;

            public bool IsDeleted { get; set; }

            public bool IsDeletedFromList { get; set; }

            public LinkedListNode<Subscription> NextAfterRemoval { get; set; }
        }
    }
}
