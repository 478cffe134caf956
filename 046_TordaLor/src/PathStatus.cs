/*
 * Pairs a path with an existence value in an immutable, generically typed object. Equality and
 * hashing use both fields, and ToString writes them into a resource format string.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class PathStatus<TPath, TExists>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TPath path;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExists exists;
    public TPath Path
    {
        get
        {
            return path;
        }
    }

    public TExists Exists
    {
        get
        {
            return exists;
        }
    }

    [DebuggerHidden]
    public PathStatus(TPath path, TExists exists)
    {
        this.path = path;
        this.exists = exists;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        PathStatus<TPath, TExists> other = obj as PathStatus<TPath, TExists>;
        if (this == other)
        {
            return true;
        }
        if (other != null && EqualityComparer<TPath>.Default.Equals(path, other.path))
        {
            return EqualityComparer<TExists>.Default.Equals(exists, other.exists);
        }
        return false;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The hash works out to (seed*M + hPath)*M + hExists. Two statuses with the same path but
        // different existence values therefore normally hash differently.
        return (unchecked(95490993 * -1521134295) + EqualityComparer<TPath>.Default.GetHashCode(path)) * -1521134295 + EqualityComparer<TExists>.Default.GetHashCode(exists);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        string result = ResourceStrings.GetString(28907);
        object[] args = new object[2]
        {
            path != null ? path.ToString() : null,
            exists != null ? exists.ToString() : null
        };
        return string.Format(null, result, args);
    }
}
