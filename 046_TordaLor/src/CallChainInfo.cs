using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Immutable value holder for the entry, executing and calling items. All three take part in
/// equality, hashing and text.
/// </summary>
internal sealed class CallChainInfo<TEntry, TExecuting, TCalling>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TEntry entry;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExecuting executing;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TCalling calling;

    /// <summary>
    /// Gets the Entry
    /// </summary>
    public TEntry Entry
    {
        get
        {
            return entry;
        }
    }
    /// <summary>
    /// Gets the Executing
    /// </summary>
    public TExecuting Executing
    {
        get
        {
            return executing;
        }
    }
    /// <summary>
    /// Gets the Calling
    /// </summary>
    public TCalling Calling
    {
        get
        {
            return calling;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CallChainInfo{TEntry, TExecuting, TCalling}"/> class.
    /// </summary>
    [DebuggerHidden]
    public CallChainInfo(TEntry entry, TExecuting executing, TCalling calling)
    {
        this.entry = entry;
        this.executing = executing;
        this.calling = calling;
    }

    /// <summary>
    /// Checks whether the specified instance is equal to the another instance.
    /// </summary>
    /// <param name="obj">The instance to check.</param>
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The as-cast accepts only this exact generic instantiation. Anything else, including
        // null, compares unequal.
        var other = obj as CallChainInfo<TEntry, TExecuting, TCalling>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Null fields compare equal to null fields through the default comparers. The checks stop
        // at the first mismatch.
        return other != null
               && EqualityComparer<TEntry>.Default.Equals(entry, other.entry)
               && EqualityComparer<TExecuting>.Default.Equals(executing, other.executing)
               && EqualityComparer<TCalling>.Default.Equals(calling, other.calling);
    }

    /// <summary>
    /// Returns a hash code of this instance.
    /// </summary>
    /// <returns> A 32-bit signed integer hash code. </returns>
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // This must change together with Equals: every field compared there is hashed here, folded
        // in declaration order after the type's seed.
        return ((unchecked(-1202691398 * -1521134295) + EqualityComparer<TEntry>.Default.GetHashCode(entry)) * -1521134295 
                + EqualityComparer<TExecuting>.Default.GetHashCode(executing)) * -1521134295 
               + EqualityComparer<TCalling>.Default.GetHashCode(calling);
    }

    /// <summary>
    /// Returns a string that represents this instance.
    /// </summary>
    /// <returns> The <see cref="string"/>. </returns>
    [DebuggerHidden]
    public override string ToString()
    {
        // The format is looked up by numeric key and may use placeholders {0} to {2} only. A
        // higher index throws FormatException.
        string format = ResourceStrings.GetString(12230);
        object[] args = new object[3];
        // Each non-null field is turned into text before formatting, and null fields stay null and
        // print as empty.
        args[0] = entry != null ? entry.ToString() : null;
        args[1] = executing != null ? executing.ToString() : null;
        args[2] = calling != null ? calling.ToString() : null;
        return string.Format(null, format, args);
    }
}
