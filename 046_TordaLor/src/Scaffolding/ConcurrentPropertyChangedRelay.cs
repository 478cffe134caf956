/*
 * Relays PropertyChanged notifications for an owner object to handlers that can be added or
 * removed from other threads, including while a raise is in progress. A dictionary detects
 * duplicates and finds the entry to remove, and a linked list fixes the call order. Removal only
 * flags the entry; the next raise that reaches the flagged entry unlinks it. It takes the
 * per-entry monitor first and the list's write lock second. Handlers run with no lock held.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace TordaLor.Scaffolding;

internal sealed class ConcurrentPropertyChangedRelay : IPropertyChangedNotifier
{
    private readonly object owner;
    /// <summary>
    /// Maps each handler to its entry, so a handler that is already registered is ignored and
    /// removal finds the entry without walking the list.
    /// </summary>
    private readonly ConcurrentDictionary<PropertyChangedEventHandler, HandlerEntry> entriesByHandler = new ConcurrentDictionary<PropertyChangedEventHandler, HandlerEntry>();
    /// <summary>
    /// Holds the entries in the order they were added, which is the order handlers are called.
    /// </summary>
    private readonly LinkedList<HandlerEntry> entries = new LinkedList<HandlerEntry>();
    /// <summary>
    /// Guards reads and structural changes of the list; the flags inside an entry are guarded by
    /// locking that entry instead.
    /// </summary>
    private readonly ReaderWriterLockSlim entriesLock = new ReaderWriterLockSlim();

    public ConcurrentPropertyChangedRelay(object sender)
    {
        owner = sender;
    }

    /// <summary>
    /// Count is read without taking entriesLock.
    /// </summary>
    public bool IsEmpty => entries.Count <= 0;

    [DebuggerStepThrough]
    public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
    {
        HandlerEntry handlerEntry = new HandlerEntry(handler);
        // TryAdd fails when the handler is already present, so a handler is registered at most
        // once. Once it is removed, adding it again creates a new entry at the end of the list.
        if (!entriesByHandler.TryAdd(handler, handlerEntry))
        {
            return;
        }
        entriesLock.EnterWriteLock();
        try
        {
            entries.AddLast(handlerEntry);
        }
        finally
        {
            entriesLock.ExitWriteLock();
        }
    }

    [DebuggerStepThrough]
    public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
    {
        // After TryRemove the handler counts as gone for add and remove, but its node stays in the
        // list until a raise unlinks it.
        if (!entriesByHandler.TryRemove(handler, out var value))
        {
            return;
        }
        // Setting the flag under the entry's monitor means a raise that is checking the same entry
        // either sees it still live and calls it, or sees it deleted and skips it.
        lock (value)
        {
            value.IsDeleted = true;
        }
    }

    [DebuggerStepThrough]
    public void RaisePropertyChanged(string propertyName)
    {
        // With no entries, no event args are allocated.
        if (IsEmpty)
        {
            return;
        }
        PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(propertyName);
        HandlerEntry value = null;
        try
        {
            entriesLock.EnterReadLock();
            LinkedListNode<HandlerEntry> linkedListNode;
            try
            {
                linkedListNode = entries.First;
            }
            finally
            {
                entriesLock.ExitReadLock();
            }
            while (linkedListNode != null)
            {
                // The read lock is held only while reading the node and its successor. A
                // ReaderWriterLockSlim with the default policy cannot upgrade a held read lock to
                // a write lock, so it must be released before the delete branch below takes the
                // write lock.
                entriesLock.EnterReadLock();
                value = linkedListNode.Value;
                LinkedListNode<HandlerEntry> next;
                try
                {
                    // Next is read before the current node may be unlinked below. A node that is
                    // already unlinked continues from the successor it had when it was unlinked.
                    next = linkedListNode.List != null ? linkedListNode.Next : value.NextAfterRemoval;
                }
                finally
                {
                    entriesLock.ExitReadLock();
                }
                PropertyChangedEventHandler action;
                // Example: entries A, B, C with B removed. At A, next is B and A is called. At B,
                // the flag is set, so NextAfterRemoval becomes C, B is unlinked, nothing is
                // called, and the walk moves on to C.
                lock (value)
                {
                    if (!value.IsDeleted)
                    {
                        action = value.Action;
                    }
                    else
                    {
                        action = null;
                        // IsDeletedFromList stops a second concurrent raise from unlinking the
                        // same node again.
                        if (!value.IsDeletedFromList)
                        {
                            entriesLock.EnterWriteLock();
                            try
                            {
                                value.NextAfterRemoval = linkedListNode.Next;
                                entries.Remove(linkedListNode);
                                value.IsDeletedFromList = true;
                            }
                            finally
                            {
                                entriesLock.ExitWriteLock();
                            }
                        }
                    }
                }
                // The handler runs outside every lock. It can therefore add or remove handlers, or
                // raise again, without blocking on locks this method holds.
                if (action != null)
                {
                    action(owner, eventArgs);
                }
                linkedListNode = next;
            }
        }
        catch
        {
            // An exception from a handler or a lock call stops the walk, so later handlers are not
            // called. Any lock this thread still holds is released before rethrowing.
            if (entriesLock.IsReadLockHeld)
            {
                entriesLock.ExitReadLock();
            }
            if (entriesLock.IsWriteLockHeld)
            {
                entriesLock.ExitWriteLock();
            }
            if (value != null && Monitor.IsEntered(value))
            {
                Monitor.Exit(value);
            }
            throw;
        }
    }

    /// <summary>
    /// Per-handler record: the delegate plus the removal flags and saved successor that the raise
    /// loop reads and writes under the entry's own monitor.
    /// </summary>
    private sealed class HandlerEntry
    {
        private readonly PropertyChangedEventHandler action;
        private bool isDeleted;
        private bool isDeletedFromList;
        private LinkedListNode<HandlerEntry> nextAfterRemoval;

        public HandlerEntry(PropertyChangedEventHandler handler)
        {
            action = handler;
        }

        public PropertyChangedEventHandler Action => action;

        public bool IsDeleted { get => isDeleted; set => isDeleted = value; }

        public bool IsDeletedFromList { get => isDeletedFromList; set => isDeletedFromList = value; }

        public LinkedListNode<HandlerEntry> NextAfterRemoval { get => nextAfterRemoval; set => nextAfterRemoval = value; }
    }
}
