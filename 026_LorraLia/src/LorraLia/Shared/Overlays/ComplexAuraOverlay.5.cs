/*
 * Holds a reactive list of overlays and forwards list operations to it, while mirroring its
 * contents into an observable collection. The constructor registers the source list and its
 * binding subscription with Anchors. Connect, Preview, Edit, the counts and the enumerators go
 * straight to the source list. CollectionChanged subscribers listen on the mirrored collection
 * instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared.Model;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Overlays
{
    public sealed class ComplexAuraOverlay : AuraObjectBase<EmptyAuraProperties>, IComplexAuraOverlay
    {
        private readonly SourceList<IAuraOverlay> overlays = new();
        private readonly ObservableCollectionExtended<IAuraOverlay> boundOverlays = new();

        public ComplexAuraOverlay()
        {
            overlays.AddTo(Anchors);
            // Changes made through Edit reach CollectionChanged handlers only through this
            // binding, once the source list emits its change set.
            overlays.Connect().Bind(boundOverlays).Subscribe().AddTo(Anchors);
        }

        public IObservable<IChangeSet<IAuraOverlay>> Connect(Func<IAuraOverlay, bool> predicate = null)
        {
            return overlays.Connect(predicate);
        }

        public IObservable<IChangeSet<IAuraOverlay>> Preview(Func<IAuraOverlay, bool> predicate = null)
        {
            return overlays.Preview(predicate);
        }

        public IObservable<int> CountChanged => overlays.CountChanged;
        public IEnumerable<IAuraOverlay> Items => overlays.Items;
        public int Count => overlays.Count;

        public void Edit(Action<IExtendedList<IAuraOverlay>> updateAction)
        {
            overlays.Edit(updateAction);
        }

        public IEnumerator<IAuraOverlay> GetEnumerator()
        {
            return overlays.Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Handlers attach to the bound copy rather than the source list, so they see changes as
        /// the binding applies them.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => boundOverlays.CollectionChanged += value;
            remove => boundOverlays.CollectionChanged -= value;
        }
    }
}
