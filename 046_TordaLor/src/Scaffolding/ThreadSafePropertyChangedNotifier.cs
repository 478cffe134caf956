/*
 * Notifies PropertyChanged subscribers held as entries in a linked list guarded by a reader-writer
 * lock, with a concurrent dictionary mapping each delegate to its entry. Adding appends an entry;
 * removing only marks it deleted, and the next raise that meets it unlinks it. Raising walks the
 * list one node at a time, taking the read lock only to step forward. Each live handler is invoked
 * after every lock has been released.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace TordaLor.Scaffolding
{
    internal sealed class ThreadSafePropertyChangedNotifier : IPropertyChangedNotifier
    {
        public ThreadSafePropertyChangedNotifier(object owner)
        {
            this.owner = owner;
        }
        private readonly object owner;
        /// <summary>
        /// Keeps at most one live entry per delegate: a second Add of an equal delegate is ignored
        /// until that delegate is removed.
        /// </summary>
        private readonly ConcurrentDictionary<PropertyChangedEventHandler, HandlerEntry> handlersByDelegate = new ConcurrentDictionary<PropertyChangedEventHandler, HandlerEntry>();
        private readonly LinkedList<HandlerEntry> handlers = new LinkedList<HandlerEntry>();
        private readonly ReaderWriterLockSlim handlersLock = new ReaderWriterLockSlim();
        
        /// <summary>
        /// Counts linked nodes, including those marked deleted but not yet unlinked, and is read
        /// without taking the lock.
        /// </summary>
        public bool IsEmpty => handlers.Count <= 0;
        
        [DebuggerStepThrough]
        public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            var handle = new HandlerEntry(handler);
            // Registering in the dictionary first means that when two threads add the same
            // delegate, only one appends an entry.
            if (!handlersByDelegate.TryAdd(handler, handle))
            {
                return;
            }
            
            handlersLock.EnterWriteLock();
            try
            {
                handlers.AddLast(handle);
            }
            finally
            {
                handlersLock.ExitWriteLock();
            }
        }
        
        [DebuggerStepThrough]
        public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            if (!handlersByDelegate.TryRemove(handler, out var handle))
            {
                return;
            }

            // The flag is set under the entry's own monitor, which a raise also holds while
            // deciding whether to call or unlink this entry, so the flag cannot change during that
            // decision.
            lock (handle)
            {
                handle.IsDeleted = true;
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
            HandlerEntry handle = null;
            try
            {
                handlersLock.EnterReadLock();
                LinkedListNode<HandlerEntry> node;
                try
                {
                    node = handlers.First;
                }
                finally
                {
                    handlersLock.ExitReadLock();
                }

                while (node != null)
                {
                    handlersLock.EnterReadLock();
                    handle = node.Value;
                    LinkedListNode<HandlerEntry> nextNode;
                    try
                    {
                        // If another raise already unlinked this node, its List is null and Next
                        // no longer leads on. The walk then continues from NextAfterRemoval, the
                        // successor saved at unlinking; if that node was also unlinked, the same
                        // rule applies at the next step.
                        nextNode = node.List != null ? node.Next : handle.NextAfterRemoval;
                    }
                    finally
                    {
                        handlersLock.ExitReadLock();
                    }

                    PropertyChangedEventHandler activeAction;
                    lock (handle)
                    {
                        if (!handle.IsDeleted)
                        {
                            activeAction = handle.Action;
                        }
                        else
                        {
                            activeAction = null;
                            if (!handle.IsDeletedFromList)
                            {
                                // Only the first raise to see a deleted entry unlinks it;
                                // IsDeletedFromList stops others from calling Remove on a node no
                                // longer in the list.
                                handlersLock.EnterWriteLock();
                                try
                                {
                                    // Next is saved before Remove detaches the node, so walks
                                    // still standing on this node can move on.
                                    handle.NextAfterRemoval = node.Next;
                                    handlers.Remove(node);
                                    handle.IsDeletedFromList = true;
                                }
                                finally
                                {
                                    handlersLock.ExitWriteLock();
                                }
                            }
                        }
                    }

                    // Called with no lock held, so a handler may add or remove handlers. A handler
                    // appended during the walk may still be reached, and one removed after its
                    // check here is called this one last time.
                    activeAction?.Invoke(owner, args);
                    
                    node = nextNode;
                }
            }
            catch
            {
                if (handlersLock.IsReadLockHeld)
                {
                    handlersLock.ExitReadLock();
                }

                if (handlersLock.IsWriteLockHeld)
                {
                    handlersLock.ExitWriteLock();
                }

                if (handle != null && Monitor.IsEntered(handle))
                {
                    Monitor.Exit(handle);
                }

                throw;
            }
        }

        /// <summary>
        /// One subscription. IsDeleted and IsDeletedFromList are only read and written while
        /// holding a lock on the entry itself.
        /// </summary>
        private sealed class HandlerEntry
        {
            private readonly PropertyChangedEventHandler action;
            
            public HandlerEntry(PropertyChangedEventHandler action)
            {
                this.action = action;
            }

            public PropertyChangedEventHandler Action => action;

            private bool isDeleted;
            public bool IsDeleted
            {
                get => isDeleted;
                set => isDeleted = value;
            }
            private bool isDeletedFromList;
            public bool IsDeletedFromList
            {
                get => isDeletedFromList;
                set => isDeletedFromList = value;
            }

            /// <summary>
            /// Set at unlinking to the node that followed this one, so a walk holding the detached
            /// node can continue.
            /// </summary>
            public LinkedListNode<HandlerEntry> NextAfterRemoval { get; set; }
        }
    }
}
