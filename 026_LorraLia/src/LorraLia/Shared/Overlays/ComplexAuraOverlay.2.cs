/*
 * Presents an aura object that fulfils the overlay-collection contract while holding no overlays:
 * enumeration yields nothing and Count is fixed at 0. The change-set streams and Edit throw
 * NotSupportedException, so callers can only treat it as a read-only, empty collection.
 * CountChanged emits that count once and then completes.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows;

using DynamicData;
using DynamicData.Binding;

using LorraLia.Shared.Model;
using LorraLia.Shared.Validation;

using GongSolutions.Wpf.DragDrop.Utilities;

using TordaLor.Bindings;
using TordaLor.Scaffolding;
using TordaLor.UI;

using SixLabors.ImageSharp;

namespace LorraLia.Shared.Overlays;

public sealed class ComplexAuraOverlay(
    IAuraAnimationManager animationManager,
    IClassFactory<ComplexAuraOverlayValidator> validatorFactory,
    AnimationContext animationContext)
    : AuraObjectBase<EmptyAuraProperties>(animationManager), IComplexAuraOverlay
{
    public IObservable<IChangeSet<IAuraOverlay>> Preview(Func<IAuraOverlay, bool>? predicate = default)
    {
        throw new NotSupportedException();
    }

    public IObservable<int> CountChanged
    {
        // Observable.Return emits the current Count (0) a single time and then completes, so
        // subscribers never see a later change.
        get { return Observable.Return(Count); }
    }

    public IEnumerable<IAuraOverlay> Items
    {
        get { return Enumerable.Empty<IAuraOverlay>(); }
    }

    public IEnumerator<IAuraOverlay> GetEnumerator()
    {
        // Enumeration goes through Items, so both the generic and non-generic enumerators produce
        // an empty sequence.
        return Items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    
    public event NotifyCollectionChangedEventHandler? CollectionChanged;
    
    public IReadOnlyObservableCollection<IAuraOverlay> Collection { get; }
    
    /// <summary>
    /// Callers that connect expecting a DynamicData change-set stream get NotSupportedException
    /// rather than an empty stream.
    /// </summary>
    public IObservable<IChangeSet<IAuraOverlay>> Connect(Func<IAuraOverlay, bool>? predicate = null)
    {
        throw new NotSupportedException();
    }

    public int Count => 0;

    public void Edit(Action<IExtendedList<IAuraOverlay>> updateAction)
    {
        throw new NotSupportedException();
    }
}
