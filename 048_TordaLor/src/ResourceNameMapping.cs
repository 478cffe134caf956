/*
 * Pairs two generic values in an immutable object whose equality, hash and text form are all
 * derived from both values. Equals and GetHashCode read the fields in the same order, which keeps
 * the two consistent.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ResourceNameMapping<TInternalResourceName, TSourceName>
{
    /// <summary>
    /// The backing fields are hidden from the debugger's variable view, so only the matching
    /// properties appear when an instance is inspected.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TInternalResourceName _internalResourceName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TSourceName _sourceName;

    public TInternalResourceName InternalResourceName
    {
        get { return _internalResourceName; }
    }

    public TSourceName SourceName
    {
        get { return _sourceName; }
    }

    [DebuggerHidden]
    public ResourceNameMapping(TInternalResourceName internalResourceName, TSourceName sourceName)
    {
        _internalResourceName = internalResourceName;
        _sourceName = sourceName;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        ResourceNameMapping<TInternalResourceName, TSourceName> other = obj as ResourceNameMapping<TInternalResourceName, TSourceName>;
        if (this != other)
        {
            if (other != null)
            {
                if (EqualityComparer<TInternalResourceName>.Default.Equals(_internalResourceName, other._internalResourceName))
                {
                    return EqualityComparer<TSourceName>.Default.Equals(_sourceName, other._sourceName);
                }
            }
            return false;
        }
        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        return (unchecked(-1023476528 * -1521134295) + EqualityComparer<TInternalResourceName>.Default.GetHashCode(_internalResourceName)) * -1521134295 + EqualityComparer<TSourceName>.Default.GetHashCode(_sourceName);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // The format string comes from StringTable by numeric key and is filled with the two
        // values in order. A null field is passed as a null argument, which string.Format renders
        // as empty text. The null provider means the current culture formats the values.
        return string.Format(null, StringTable.GetString(33028), (_internalResourceName == null) ? null : _internalResourceName.ToString(), (_sourceName == null) ? null : _sourceName.ToString());
    }
}
