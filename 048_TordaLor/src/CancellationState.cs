/*
 * Holds two values of caller-chosen types, fixed at construction and exposed read-only, and gives
 * the pair value semantics. Equals and GetHashCode both run each field through
 * EqualityComparer<T>.Default, so instances with equal contents count as one key in sets and
 * dictionaries. ToString formats both values into a string fetched from StringTable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class CancellationState<TIsCancellationRequested, TCanBeCanceled>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TIsCancellationRequested isCancellationRequestedValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TCanBeCanceled canBeCanceledValue;

    [DebuggerHidden]
    public CancellationState(TIsCancellationRequested isCancellationRequested, TCanBeCanceled canBeCanceled)
    {
        isCancellationRequestedValue = isCancellationRequested;
        canBeCanceledValue = canBeCanceled;
    }
    public TIsCancellationRequested IsCancellationRequested
    {
        get
        {
            return isCancellationRequestedValue;
        }
    }
    public TCanBeCanceled CanBeCanceled
    {
        get
        {
            return canBeCanceledValue;
        }
    }
    [DebuggerHidden]
    public override bool Equals(object? other)
    {
        CancellationState<TIsCancellationRequested, TCanBeCanceled>? state = other as CancellationState<TIsCancellationRequested, TCanBeCanceled>;
        // If both references are the same object, the result is true at once. The as-cast turns
        // null or another type into null, which gives false. Otherwise both fields must match, and
        // the default comparer handles null values.
        return (this == state) || (state != null && EqualityComparer<TIsCancellationRequested>.Default.Equals(this.isCancellationRequestedValue, state.isCancellationRequestedValue) && EqualityComparer<TCanBeCanceled>.Default.Equals(this.canBeCanceledValue, state.canBeCanceledValue));
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The seed product is unchecked because an overflowing constant expression would not
        // compile. The running value is multiplied again before each field hash is added, so field
        // order affects the result.
        return (unchecked(468239879 * -1521134295) + EqualityComparer<TIsCancellationRequested>.Default.GetHashCode(this.isCancellationRequestedValue)) * -1521134295 + EqualityComparer<TCanBeCanceled>.Default.GetHashCode(this.canBeCanceledValue);
    }
    [DebuggerHidden]
    public override string ToString()
    {
        string a = StringTable.GetString(13886);
        object[] array = new object[2];
        TIsCancellationRequested obj = this.isCancellationRequestedValue;
        // A null field goes into the array as null rather than having ToString called on it, and
        // string.Format renders a null argument as empty text.
        array[0] = ((obj != null) ? obj.ToString() : null);
        TCanBeCanceled obj2 = this.canBeCanceledValue;
        array[1] = ((obj2 != null) ? obj2.ToString() : null);
        return string.Format(null, a, array);
    }
}
