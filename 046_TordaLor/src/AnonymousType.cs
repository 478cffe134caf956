/*
 * Defines six small generic record classes that each hold two to six values, set once in the
 * constructor and exposed through get-only properties. Each class compares, hashes and prints its
 * values field by field in declaration order. Equality and hashing use EqualityComparer<T>.Default
 * for every field, so an instance behaves as a value key in dictionaries and sets whenever its
 * field types do. ToString builds its text from a format pattern fetched from ResourceStrings.
 * Instances share no state and need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

// ReSharper disable RedundantTypeDeclarationBody

#nullable enable
namespace TordaLor;

/// <summary>
/// Pairs an assembly value with a location. Two instances are equal when both fields are equal, so
/// it can serve as a composite lookup key.
/// </summary>
internal sealed class AssemblyLocation<TAssembly, TLocation>
{
    /// <summary>
    /// Never-browsable backing fields keep the debugger from listing each value twice; only the
    /// properties appear.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAssembly assemblyValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TLocation location;
    public TAssembly assembly
    {
        get { return assemblyValue; }
    }

    public TLocation Location
    {
        get { return location; }
    }

    /// <summary>
    /// DebuggerHidden makes the debugger step over this constructor and the overrides below rather
    /// than into them.
    /// </summary>
    [DebuggerHidden]
    public AssemblyLocation(TAssembly assembly, TLocation location)
    {
        this.assemblyValue = assembly;
        this.location = location;
    }

    /// <inheritdoc cref="M:System.Object.Equals(System.Object)" />
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // No == operator is declared, so this is a plain reference check. It is a shortcut only;
        // the field comparison below gives the same answer for the same instance.
        if (this == obj)
            return true;
        // The as cast yields null both for a null argument and for any other type, including this
        // class closed over different type arguments, so those cases return false.
        var anonymousObject = obj as AssemblyLocation<TAssembly, TLocation>;
        // The default comparers treat two null fields as equal and null against non-null as
        // unequal. They also honour IEquatable<T> when the field type implements it.
        return anonymousObject != null && EqualityComparer<TAssembly>.Default.Equals(this.assemblyValue, anonymousObject.assemblyValue) && EqualityComparer<TLocation>.Default.Equals(this.location, anonymousObject.location);
    }

    /// <inheritdoc cref="M:System.Object.GetHashCode" />
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The hash is (seed * -1521134295 + h(assembly)) * -1521134295 + h(location), in 32-bit
        // arithmetic that wraps instead of throwing. Example: with both fields null, each comparer
        // contributes 0, so the result is the seed multiplied twice by -1521134295 with
        // wraparound. Any edit to Equals must keep this consistent: equal instances must still
        // produce equal hashes.
        return (unchecked ((-656051355 * -1521134295 + EqualityComparer<TAssembly>.Default.GetHashCode(this.assemblyValue))) * -1521134295 + EqualityComparer<TLocation>.Default.GetHashCode(this.location));
    }

    /// <inheritdoc cref="M:System.Object.ToString" />
    [DebuggerHidden]
    public override string ToString()
    {
        // A null format provider means the current culture formats the values. The assembly value
        // is format argument 0 and the location is argument 1.
        return string.Format(null, ResourceStrings.GetString(10209 /*0x27F1*/), this.assemblyValue, this.location);
    }
}

/// <summary>
/// Pairs an item with a key. Equality, hashing and formatting follow the same pattern as
/// AssemblyLocation, with item before key.
/// </summary>
internal sealed class KeyedItem<TItem, TKey>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TItem item;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TKey key;
    public TItem Item
    {
        get { return item; }
    }

    public TKey Key
    {
        get { return key; }
    }

    [DebuggerHidden]
    public KeyedItem(TItem item, TKey key)
    {
        this.item = item;
        this.key = key;
    }

    /// <inheritdoc cref="M:System.Object.Equals(System.Object)" />
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        if (this == obj)
            return true;
        var anonymousObject = obj as KeyedItem<TItem, TKey>;
        // The item is compared first. A mismatch there returns false without consulting the key
        // comparer.
        return anonymousObject != null && EqualityComparer<TItem>.Default.Equals(this.item, anonymousObject.item) && EqualityComparer<TKey>.Default.Equals(this.key, anonymousObject.key);
    }

    /// <inheritdoc cref="M:System.Object.GetHashCode" />
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // This class uses its own seed constant. As a result, a KeyedItem and an AssemblyLocation
        // whose field hashes match still start from different values.
        return (unchecked ((-1358069404 * -1521134295 + EqualityComparer<TItem>.Default.GetHashCode(this.item))) * -1521134295 + EqualityComparer<TKey>.Default.GetHashCode(this.key));
    }

    /// <inheritdoc cref="M:System.Object.ToString" />
    [DebuggerHidden]
    public override string ToString()
    {
        // The item is format argument 0 and the key is argument 1.
        return string.Format(null, ResourceStrings.GetString(10180 /*0x27D4*/), this.item, this.key);
    }
}

/// <summary>
/// Holds an exit time and an exit code, stored and compared in that order.
/// </summary>
internal sealed class ProcessExit<TExitTime, TExitCode>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExitTime exitTime;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExitCode exitCode;
    public TExitTime ExitTime
    {
        get { return exitTime; }
    }

    public TExitCode ExitCode
    {
        get { return exitCode; }
    }

    [DebuggerHidden]
    public ProcessExit(TExitTime exitTime, TExitCode exitCode)
    {
        this.exitTime = exitTime;
        this.exitCode = exitCode;
    }

    /// <inheritdoc cref="M:System.Object.Equals(System.Object)" />
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        if (this == obj)
            return true;
        var anonymousObject = obj as ProcessExit<TExitTime, TExitCode>;
        return anonymousObject != null && EqualityComparer<TExitTime>.Default.Equals(this.exitTime, anonymousObject.exitTime) && EqualityComparer<TExitCode>.Default.Equals(this.exitCode, anonymousObject.exitCode);
    }

    /// <inheritdoc cref="M:System.Object.GetHashCode" />
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Swapping the two terms would change every hash. Keep the order aligned with the field
        // order used in Equals so that equal instances keep equal hashes.
        return (unchecked ((-641175562 * -1521134295 + EqualityComparer<TExitTime>.Default.GetHashCode(this.exitTime))) * -1521134295 + EqualityComparer<TExitCode>.Default.GetHashCode(this.exitCode));
    }

    /// <inheritdoc cref="M:System.Object.ToString" />
    [DebuggerHidden]
    public override string ToString()
    {
        // The exit time is format argument 0 and the exit code is argument 1.
        return string.Format(null, ResourceStrings.GetString(9454 /*0x24EE*/), this.exitTime, this.exitCode);
    }
}

/// <summary>
/// Holds exit code, exit time, run time and start time. The order here is not the same as in
/// ProcessExit, and every member below follows it.
/// </summary>
internal sealed class ProcessRun<TExitCode, TExitTime, TRunTime, TStartTime>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExitCode exitCode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExitTime exitTime;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TRunTime runTime;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TStartTime startTime;
    public TExitCode ExitCode
    {
        get { return exitCode; }
    }

    public TExitTime ExitTime
    {
        get { return exitTime; }
    }

    public TRunTime RunTime
    {
        get { return runTime; }
    }

    public TStartTime StartTime
    {
        get { return startTime; }
    }

    /// <summary>
    /// Arguments are stored in the order given. Nothing checks how the times relate to one another,
    /// so the record holds whatever the caller passes.
    /// </summary>
    [DebuggerHidden]
    public ProcessRun(TExitCode exitCode, TExitTime exitTime, TRunTime runTime, TStartTime startTime)
    {
        this.exitCode = exitCode;
        this.exitTime = exitTime;
        this.runTime = runTime;
        this.startTime = startTime;
    }

    /// <inheritdoc cref="M:System.Object.Equals(System.Object)" />
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        if (this == obj)
            return true;
        var anonymousObject = obj as ProcessRun<TExitCode, TExitTime, TRunTime, TStartTime>;
        // The four comparisons run left to right and stop at the first unequal field. Only
        // instances agreeing on all four fields are equal.
        return anonymousObject != null && EqualityComparer<TExitCode>.Default.Equals(this.exitCode, anonymousObject.exitCode) && EqualityComparer<TExitTime>.Default.Equals(this.exitTime, anonymousObject.exitTime) && EqualityComparer<TRunTime>.Default.Equals(this.runTime, anonymousObject.runTime) && EqualityComparer<TStartTime>.Default.Equals(this.startTime, anonymousObject.startTime);
    }

    /// <inheritdoc cref="M:System.Object.GetHashCode" />
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The chain nests one multiply-and-add per field, four in total. The exit-code hash is
        // therefore multiplied by -1521134295 four times and the start-time hash only once.
        return unchecked ((((1907451761 * -1521134295 + EqualityComparer<TExitCode>.Default.GetHashCode(this.exitCode)) * -1521134295 + EqualityComparer<TExitTime>.Default.GetHashCode(this.exitTime)) * -1521134295 + EqualityComparer<TRunTime>.Default.GetHashCode(this.runTime)) * -1521134295 + EqualityComparer<TStartTime>.Default.GetHashCode(this.startTime));
    }

    /// <inheritdoc cref="M:System.Object.ToString" />
    [DebuggerHidden]
    public override string ToString()
    {
        // With four arguments the call uses the params object array overload, and the explicit
        // casts box each generic value into that array. The exit code is argument 0 and the start
        // time is argument 3.
        return string.Format(null, ResourceStrings.GetString(9120 /*0x23A0*/), (object) this.exitCode, (object) this.exitTime, (object) this.runTime, (object) this.startTime);
    }
}

/// <summary>
/// Bundles a reason, a type and a range. Two instances are equal only when all three match under
/// their default comparers.
/// </summary>
internal sealed class FailureInfo<TReason, TType, TRange>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TReason reason;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TType type;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TRange range;
    public TReason Reason
    {
        get { return reason; }
    }

    public TType Type
    {
        get { return type; }
    }

    public TRange Range
    {
        get { return range; }
    }

    [DebuggerHidden]
    public FailureInfo(TReason reason, TType type, TRange range)
    {
        this.reason = reason;
        this.type = type;
        this.range = range;
    }

    /// <inheritdoc cref="M:System.Object.Equals(System.Object)" />
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        if (this == obj)
            return true;
        var anonymousObject = obj as FailureInfo<TReason, TType, TRange>;
        // The reason is checked first, then the type, then the range. A null in the same field of
        // both instances counts as a match.
        return anonymousObject != null && EqualityComparer<TReason>.Default.Equals(this.reason, anonymousObject.reason) && EqualityComparer<TType>.Default.Equals(this.type, anonymousObject.type) && EqualityComparer<TRange>.Default.Equals(this.range, anonymousObject.range);
    }

    /// <inheritdoc cref="M:System.Object.GetHashCode" />
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Three chained steps fold the reason, type and range hashes into the class seed, with
        // overflow wrapping under unchecked.
        return unchecked (((230542637 * -1521134295 + EqualityComparer<TReason>.Default.GetHashCode(this.reason)) * -1521134295 + EqualityComparer<TType>.Default.GetHashCode(this.type)) * -1521134295 + EqualityComparer<TRange>.Default.GetHashCode(this.range));
    }

    /// <inheritdoc cref="M:System.Object.ToString" />
    [DebuggerHidden]
    public override string ToString()
    {
        // The reason, type and range are format arguments 0, 1 and 2.
        return string.Format(null, ResourceStrings.GetString(9191 /*0x23E7*/), this.reason, this.type, this.range);
    }
}

/// <summary>
/// Holds six tallies, namely total changes, count, replaced, adds, refreshes and removes, as
/// separately typed values. The class does not relate them; for example, it never checks that the
/// total matches the sum of the others.
/// </summary>
internal sealed class CacheChangeStats<TTotalChanges, TCount, TReplaced, TAdds, TRefreshes, TRemoves>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TTotalChanges totalChanges;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TCount count;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TReplaced replaced;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAdds adds;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TRefreshes refreshes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TRemoves removes;
    public TTotalChanges TotalChanges
    {
        get { return totalChanges; }
    }

    public TCount Count
    {
        get { return count; }
    }

    public TReplaced Replaced
    {
        get { return replaced; }
    }

    public TAdds Adds
    {
        get { return adds; }
    }

    public TRefreshes Refreshes
    {
        get { return refreshes; }
    }

    public TRemoves Removes
    {
        get { return removes; }
    }

    /// <summary>
    /// Each argument lands in the field with the same name. Because all six parameters can share
    /// one type, passing them in the wrong order compiles silently and gives different equality and
    /// hash results.
    /// </summary>
    [DebuggerHidden]
    public CacheChangeStats(TTotalChanges totalChanges, TCount count, TReplaced replaced, TAdds adds, TRefreshes refreshes, TRemoves removes)
    {
        this.totalChanges = totalChanges;
        this.count = count;
        this.replaced = replaced;
        this.adds = adds;
        this.refreshes = refreshes;
        this.removes = removes;
    }

    /// <inheritdoc cref="M:System.Object.Equals(System.Object)" />
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        if (this == obj)
            return true;
        var anonymousObject = obj as CacheChangeStats<TTotalChanges, TCount, TReplaced, TAdds, TRefreshes, TRemoves>;
        // Equality requires all six fields to match, compared in declaration order with an early
        // exit on the first difference.
        return anonymousObject != null && EqualityComparer<TTotalChanges>.Default.Equals(this.totalChanges, anonymousObject.totalChanges) && EqualityComparer<TCount>.Default.Equals(this.count, anonymousObject.count) && EqualityComparer<TReplaced>.Default.Equals(this.replaced, anonymousObject.replaced) && EqualityComparer<TAdds>.Default.Equals(this.adds, anonymousObject.adds) && EqualityComparer<TRefreshes>.Default.Equals(this.refreshes, anonymousObject.refreshes) && EqualityComparer<TRemoves>.Default.Equals(this.removes, anonymousObject.removes);
    }

    /// <inheritdoc cref="M:System.Object.GetHashCode" />
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Six nested multiply-and-add steps give the total-changes hash the most multiplications
        // and the removes hash the fewest. If a field is added, it must be added here and in
        // Equals together.
        return unchecked ((((((1813297496 * -1521134295 + EqualityComparer<TTotalChanges>.Default.GetHashCode(this.totalChanges)) * -1521134295 + EqualityComparer<TCount>.Default.GetHashCode(this.count)) * -1521134295 + EqualityComparer<TReplaced>.Default.GetHashCode(this.replaced)) * -1521134295 + EqualityComparer<TAdds>.Default.GetHashCode(this.adds)) * -1521134295 + EqualityComparer<TRefreshes>.Default.GetHashCode(this.refreshes)) * -1521134295 + EqualityComparer<TRemoves>.Default.GetHashCode(this.removes));
    }

    /// <inheritdoc cref="M:System.Object.ToString" />
    [DebuggerHidden]
    public override string ToString()
    {
        // The six values are boxed into the params array in field order, so total changes is
        // argument 0 and removes is argument 5 of the resource pattern.
        return string.Format(null, ResourceStrings.GetString(9171 /*0x23D3*/), (object) this.totalChanges, (object) this.count, (object) this.replaced, (object) this.adds, (object) this.refreshes, (object) this.removes);
    }
}

// ReSharper restore RedundantTypeDeclarationBody
