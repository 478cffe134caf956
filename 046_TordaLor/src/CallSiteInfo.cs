/*
 * Holds three values as an immutable record compared by value. Equals checks them pairwise with
 * their default comparers, GetHashCode folds the same three into one int, and ToString feeds them
 * to a resource-supplied format string.
 */
using System;
using System.Collections.Generic;

internal sealed class CallSiteInfo<TEntry, TExecuting, TCalling>
{
    public TEntry Entry { get; }
    public TExecuting Executing { get; }
    public TCalling Calling { get; }
    [System.Diagnostics.DebuggerHidden]
    public CallSiteInfo(TEntry entry, TExecuting executing, TCalling calling)
    {
        Entry = entry;
        Executing = executing;
        Calling = calling;
    }
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        CallSiteInfo<TEntry, TExecuting, TCalling> other = obj as CallSiteInfo<TEntry, TExecuting, TCalling>;
        // This is a reference comparison, because no operator is declared on the class. The same
        // instance is equal at once, while null or another type falls through to false.
        if (this != other)
        {
            if (other != null)
            {
                // The checks stop at the first differing value, checking Entry, then Executing,
                // then Calling.
                if (EqualityComparer<TEntry>.Default.Equals(Entry, other.Entry))
                {
                    if (EqualityComparer<TExecuting>.Default.Equals(Executing, other.Executing))
                    {
                        return EqualityComparer<TCalling>.Default.Equals(Calling, other.Calling);
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return true;
    }
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // The seed is multiplied by the constant, then for each value in turn the value's hash is
        // added and the running total is multiplied again. The last hash is added without a
        // further multiply.
        return ((unchecked(-1202691398 * -1521134295) + EqualityComparer<TEntry>.Default.GetHashCode(Entry)) * -1521134295 + EqualityComparer<TExecuting>.Default.GetHashCode(Executing)) * -1521134295 + EqualityComparer<TCalling>.Default.GetHashCode(Calling);
    }
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        string format = ResourceStrings.GetString(24743);
        object[] args = new object[3];
        TEntry entry = Entry;
        // A null value becomes a null argument, which string.Format renders as an empty string.
        args[0] = ((entry != null) ? entry.ToString() : null);
        TExecuting executing = Executing;
        args[1] = ((executing != null) ? executing.ToString() : null);
        TCalling calling = Calling;
        args[2] = ((calling != null) ? calling.ToString() : null);
        // The format is read from ResourceStrings on every call. It may use placeholders 0 to 2,
        // and a higher index throws FormatException.
        return string.Format(null, format, args);
    }
}
