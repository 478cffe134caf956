/*
 * Holds property-changed handlers in one multicast delegate, updated without locks by
 * compare-and-swap retries, and invokes it with the owner as sender.
 */
using System.ComponentModel;
using System.Threading;

namespace TordaLor.Scaffolding
{
    internal sealed class PropertyChangedRelay : IPropertyChangedNotifier
    {
        private PropertyChangedEventHandler propertyChangedEventHandler;
        private readonly object owner;

        public PropertyChangedRelay(object owner)
        {
            this.owner = owner;
        }

        public void AddPropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            PropertyChangedEventHandler initial;
            PropertyChangedEventHandler current;

            current = propertyChangedEventHandler;
            do
            {
                initial = current;
                var value = (PropertyChangedEventHandler)System.Delegate.Combine(initial, handler);
                // If another thread replaced the field since it was read, the exchange fails and
                // the loop retries the combine against the newer value.
                current = Interlocked.CompareExchange(ref propertyChangedEventHandler, value, initial);
            } while (initial != current);
        }

        public void RemovePropertyChangedHandler(PropertyChangedEventHandler handler)
        {
            PropertyChangedEventHandler initial;
            PropertyChangedEventHandler current;

            current = propertyChangedEventHandler;
            do
            {
                initial = current;
                // Adding the same handler twice registers it twice; each Remove drops only the
                // last matching registration, and a handler never added leaves the delegate
                // unchanged.
                var value = (PropertyChangedEventHandler)System.Delegate.Remove(initial, handler);
                current = Interlocked.CompareExchange(ref propertyChangedEventHandler, value, initial);
            } while (initial != current);
        }

        public void RaisePropertyChanged(string propertyName)
        {
            // Copied to a local so a concurrent removal that empties the field cannot cause a null
            // invocation.
            var propertyChanged = propertyChangedEventHandler;
            if (propertyChanged == null)
            {
                return;
            }

            propertyChanged(owner, new PropertyChangedEventArgs(propertyName));
        }
    }
}
