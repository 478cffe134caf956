/*
 * Keeps a flag recording whether the first item in Items has a prepared container. The flag is set
 * when that item is prepared and cleared when its container is cleared. It is also cleared when a
 * move, remove or reset leaves the cached first-class instance unavailable. Container creation is
 * timed only while index 0 has no container, and the time is written to Trace. AddChild rejects
 * anything that is not a ListBoxItem.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LorraLia.Controls.Controls
{
    // ListBox that tracks whether the container of the first item has been realized
    // and traces how long it takes to realize it.
    public partial class CachingListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            Stopwatch stopwatch;
            // A null container at index 0 means the first item is not realized yet, so only that
            // creation is timed; otherwise the stopwatch stays null and both the stop and the
            // trace are skipped.
            if (ItemContainerGenerator.ContainerFromIndex(0) == null)
            {
                stopwatch = Stopwatch.StartNew();
            }
            else
            {
                stopwatch = null;
            }
            var result = base.GetContainerForItemOverride();
            stopwatch?.Stop();

            if (stopwatch != null)
            {
                // Colon and dot are escaped for the TimeSpan format, so 1.5 ms prints as
                // 00:00.0015000.
                Trace.WriteLine($"Time to realize first item: {stopwatch.Elapsed:mm\\:ss\\.fffffff}");
            }
            
            return result;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            // Only releasing the container at index 0 resets the flag; clearing any other
            // container leaves it set.
            if (FirstItemInstanceRealized && HasItems && 
                ReferenceEquals(ItemContainerGenerator.ContainerFromIndex(0), element))
            {
                FirstItemInstanceRealized = false;
            }
        }

        /// <summary>
        /// The match is by reference against Items[0], so an equal but distinct object does not set
        /// the flag.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // remember that the first item has been realized
            if (!FirstItemInstanceRealized &&
                HasItems &&
                item != null &&
                ReferenceEquals(item, Items[0]))
            {
                FirstItemInstanceRealized = true;
                Trace.WriteLine("item instance established");
            }

            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // Add and Replace never invalidate the cache. For Move, the instance counts as
            // available if it is anywhere in Items. For Remove and Reset, it must still be
            // Items[0]. A null cache is always unavailable.
            if (e.Action == NotifyCollectionChangedAction.Move ||
                e.Action == NotifyCollectionChangedAction.Remove ||
                e.Action == NotifyCollectionChangedAction.Reset)
            {
                // check whether the currently cached first-class instance is still present in the collection
                var cachedItemAvailable = firstClassInstance != null && (e.Action == NotifyCollectionChangedAction.Move
                    ? Items.Cast<object>().Any(item => item is not null && ReferenceEquals(item, firstClassInstance.Value))
                    : Items.Count > 0 && ReferenceEquals(Items[0], firstClassInstance.Value));

                if (!cachedItemAvailable)
                {
                    this.firstClassInstance = null;
                    this.FirstItemInstanceRealized = false;
                    Trace.WriteLine("item instance invalidated");
                }
            }
        }
        
        protected override void AddChild(object value)
        {
            if (value is not ListBoxItem)
            {
                // A null value yields an empty type name in the message.
                throw new ArgumentException($"CachingListBox supports ListBoxItems only, got: {value?.GetType().Name}");
            }

            base.AddChild(value);
        }
    }
}
