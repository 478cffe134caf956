/*
 * Keeps PropertyChanged subscribers in one multicast delegate and changes it without locks. Add
 * and remove each build a new delegate from the current one, publish it with a compare-and-swap
 * and retry on contention. Raising reads a single snapshot and calls it with the owner as sender.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace TordaLor.Scaffolding
{
    internal sealed class LockFreePropertyChangedNotifier : IPropertyChangedNotifier
    {
        public LockFreePropertyChangedNotifier(object owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Delegates are immutable, so this field is replaced as a whole on every change; a thread
        /// holding an older value still sees a consistent subscriber list.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;
        private readonly object owner;

        public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            PropertyChangedEventHandler updatedKey;
            var changeAction = propertyChanged;
            while (true) {
                var oldAction = changeAction;
                updatedKey = (PropertyChangedEventHandler) Delegate.Combine(oldAction, handler);
                // CompareExchange stores updatedKey only if the field still holds oldAction, and
                // it returns what it found. If another thread changed the field in between, that
                // returned value differs, and the loop recombines from the newer delegate so
                // neither change is lost.
                changeAction = Interlocked.CompareExchange(ref propertyChanged, updatedKey, oldAction);
                if (oldAction == changeAction)
                {
                    break;
                }
            }
        }

        public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            PropertyChangedEventHandler updatedKey;
            var changeAction = propertyChanged;
            while (true) {
                var oldAction = changeAction;
                // Delegate.Remove drops the last occurrence of handler. If handler is absent, the
                // result equals oldAction and the swap writes back the same delegate.
                updatedKey = (PropertyChangedEventHandler) Delegate.Remove(oldAction, handler);
                changeAction = Interlocked.CompareExchange(ref propertyChanged, updatedKey, oldAction);
                if (oldAction == changeAction)
                {
                    break;
                }
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            // Copying to a local means a concurrent change that sets the field to null cannot
            // cause a null call between the check and the invoke. Handlers removed after this read
            // still receive this notification.
            var currentAction = propertyChanged;
            if (currentAction == null)
            {
                return;
            }
            currentAction(owner, new PropertyChangedEventArgs(propertyName));
        }
    }
}
