/*
 * Keeps a multicast PropertyChanged delegate for an owner and invokes it with the owner as sender.
 * Handlers are added and removed with lock-free compare-and-swap loops rather than a lock. Unlike
 * a relay that filters duplicates, Delegate.Combine lets the same handler be added more than once.
 */
using System.ComponentModel;
using System.Threading;

namespace TordaLor.Scaffolding;

internal sealed class PropertyChangedRelay : IPropertyChangedNotifier
{
    private PropertyChangedEventHandler propertyChanged;
    private readonly object owner;

    public PropertyChangedRelay(object sender)
    {
        owner = sender;
    }

    public void AddHandler(PropertyChangedEventHandler handler)
    {
        while (true)
        {
            PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2 = (PropertyChangedEventHandler)global::System.Delegate.Combine(propertyChangedEventHandler, handler);
            // If another thread replaced the field since it was read, CompareExchange returns that
            // newer value; the loop then recombines against it so neither change is lost.
            if (!(propertyChangedEventHandler != Interlocked.CompareExchange(ref propertyChanged, propertyChangedEventHandler2, propertyChangedEventHandler)))
            {
                break;
            }
        }
    }

    public void RemoveHandler(PropertyChangedEventHandler handler)
    {
        while (true)
        {
            PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
            // Delegate.Remove takes out the last occurrence of the handler. If the handler is not
            // present, the list is unchanged and the swap still succeeds.
            PropertyChangedEventHandler propertyChangedEventHandler2 = (PropertyChangedEventHandler)global::System.Delegate.Remove(propertyChangedEventHandler, handler);
            if (!(propertyChangedEventHandler != Interlocked.CompareExchange(ref propertyChanged, propertyChangedEventHandler2, propertyChangedEventHandler)))
            {
                break;
            }
        }
    }

    public void RaisePropertyChanged(string propertyName)
    {
        // The field is copied once, so a concurrent removal cannot turn it null between the check
        // and the call. Handlers removed after the copy may still receive this notification.
        PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
        if (propertyChangedEventHandler != null)
        {
            propertyChangedEventHandler(owner, new PropertyChangedEventArgs(propertyName));
        }
    }
}
