/*
 * Bundles six values (total changes, count, replaced, adds, refreshes and removes) into one object
 * whose fields are set once by the constructor. Equality, hashing and text all walk the fields in
 * that declaration order. Equals compares each pair with its type's default comparer, and
 * GetHashCode folds each field hash into a running value. ToString passes the six values as format
 * arguments 0 to 5.
 */
using System;
using System.Diagnostics;

internal sealed class ChangeSummary<TTotalChanges, TCount, TReplaced, TAdds, TRefreshes, TRemoves>
{
    /// <summary>
    /// These fields are hidden from the debugger's variable view, but the public properties below
    /// still show the same values.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TTotalChanges _totalChanges;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TCount _count;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TReplaced _replaced;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAdds _adds;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TRefreshes _refreshes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TRemoves _removes;

    public TTotalChanges TotalChanges => _totalChanges;

    public TCount Count => _count;

    public TReplaced Replaced => _replaced;

    public TAdds Adds => _adds;

    public TRefreshes Refreshes => _refreshes;

    public TRemoves Removes => _removes;

    /// <summary>
    /// Stores the arguments as given, with no checks. Null reference-type values are accepted and
    /// later handled by the null-aware comparers and ToString.
    /// </summary>
    [DebuggerHidden]
    public ChangeSummary(TTotalChanges totalChanges, TCount count, TReplaced replaced, TAdds adds, TRefreshes refreshes, TRemoves removes)
    {
        _totalChanges = totalChanges;
        _count = count;
        _replaced = replaced;
        _adds = adds;
        _refreshes = refreshes;
        _removes = removes;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The same reference means equal without comparing any fields.
        if (this == obj)
        {
            return true;
        }

        // A null obj, or another generic instantiation, fails the type test and returns false.
        if (!(obj is ChangeSummary<TTotalChanges, TCount, TReplaced, TAdds, TRefreshes, TRemoves> other))
        {
            return false;
        }

        // Fields are compared in declaration order, and the first mismatch returns false at once,
        // so later fields are never examined.
        if (!System.Collections.Generic.EqualityComparer<TTotalChanges>.Default.Equals(_totalChanges, other._totalChanges))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TCount>.Default.Equals(_count, other._count))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TReplaced>.Default.Equals(_replaced, other._replaced))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TAdds>.Default.Equals(_adds, other._adds))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TRefreshes>.Default.Equals(_refreshes, other._refreshes))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TRemoves>.Default.Equals(_removes, other._removes))
        {
            return false;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Each step computes h = h * m + hash(field), starting from a fixed seed product, with the
        // same multiplier m throughout. With six fields, the total-changes hash is multiplied by m
        // five more times and the removes hash not at all, so position affects the result.
        return (((((unchecked(1813297496 * -1521134295) + System.Collections.Generic.EqualityComparer<TTotalChanges>.Default.GetHashCode(_totalChanges)) * -1521134295 + System.Collections.Generic.EqualityComparer<TCount>.Default.GetHashCode(_count)) * -1521134295 + System.Collections.Generic.EqualityComparer<TReplaced>.Default.GetHashCode(_replaced)) * -1521134295 + System.Collections.Generic.EqualityComparer<TAdds>.Default.GetHashCode(_adds)) * -1521134295 + System.Collections.Generic.EqualityComparer<TRefreshes>.Default.GetHashCode(_refreshes)) * -1521134295 + System.Collections.Generic.EqualityComparer<TRemoves>.Default.GetHashCode(_removes);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Null fields become null arguments, which string.Format renders as empty text. The
        // pattern itself is fetched by numeric id.
        return string.Format(ResourceStrings.GetString(14232), new object[6]
        {
            (_totalChanges == null) ? ((object)null) : _totalChanges.ToString(),
            (_count == null) ? ((object)null) : _count.ToString(),
            (_replaced == null) ? ((object)null) : _replaced.ToString(),
            (_adds == null) ? ((object)null) : _adds.ToString(),
            (_refreshes == null) ? ((object)null) : _refreshes.ToString(),
            (_removes == null) ? ((object)null) : _removes.ToString()
        });
    }
}
