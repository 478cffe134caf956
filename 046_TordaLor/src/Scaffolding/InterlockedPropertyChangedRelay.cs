/*
 * Keeps one multicast PropertyChanged delegate for the root object and updates it without locks.
 * Subscribe and Unsubscribe rebuild the delegate and swap it in by compare-and-swap, retrying when
 * another thread got in first. RaisePropertyChanged invokes whatever delegate it reads at that
 * moment.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace TordaLor.Scaffolding;

internal sealed class InterlockedPropertyChangedRelay : IPropertyChangedRelay
{
    private readonly object root;
    private PropertyChangedEventHandler handlers;

    public InterlockedPropertyChangedRelay(object root)
    {
        this.root = root;
    }

    public void Subscribe(PropertyChangedEventHandler onPropertyChanged)
    {
        PropertyChangedEventHandler comparand;
        var location = handlers;
        do
        {
            comparand = location;
            // CompareExchange returns the value it found. If that differs from comparand, another
            // thread changed the field, so the loop retries against the newer delegate.
            location = Interlocked.CompareExchange(ref handlers, Delegate.Combine(comparand, onPropertyChanged) as PropertyChangedEventHandler, comparand);
        } while (location != comparand);
    }

    public void Unsubscribe(PropertyChangedEventHandler onPropertyChanged)
    {
        PropertyChangedEventHandler comparand;
        var location = handlers;
        do
        {
            comparand = location;
            location = Interlocked.CompareExchange(ref handlers, Delegate.Remove(comparand, onPropertyChanged) as PropertyChangedEventHandler, comparand);
        } while (location != comparand);
    }

    public void RaisePropertyChanged(string propertyName)
    {
        // Reading the field once into a local means a concurrent unsubscribe that empties the
        // field cannot leave h null between the check and the call.
        var h = handlers;
        if (h == null) {return;}
        h(root, new PropertyChangedEventArgs(propertyName));
    }
}
