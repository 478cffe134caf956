/*
 * Stores a read-only pair of generic values set once in the constructor. Equals and GetHashCode
 * both key on the two fields, so instances can serve as dictionary keys or set members by content
 * rather than by reference.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ComponentIdentity<TName, TGuid>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TName _name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TGuid _guid;

    public TName Name
    {
        get { return _name; }
    }

    public TGuid Guid
    {
        get { return _guid; }
    }

    [DebuggerHidden]
    public ComponentIdentity(TName name, TGuid guid)
    {
        _name = name;
        _guid = guid;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        ComponentIdentity<TName, TGuid> other = obj as ComponentIdentity<TName, TGuid>;
        if (this != other)
        {
            if (other != null)
            {
                if (EqualityComparer<TName>.Default.Equals(_name, other._name))
                {
                    return EqualityComparer<TGuid>.Default.Equals(_guid, other._guid);
                }
            }
            return false;
        }
        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The seed constant is multiplied by the multiplier, the first field's hash is added, the
        // sum is multiplied again and the second field's hash is added. Equal pairs hash alike as
        // long as each field type keeps its own Equals and GetHashCode consistent. Swapping the
        // two values usually changes the result.
        return (unchecked(-584219980 * -1521134295) + EqualityComparer<TName>.Default.GetHashCode(_name)) * -1521134295 + EqualityComparer<TGuid>.Default.GetHashCode(_guid);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        return string.Format(null, StringTable.GetString(34486), (_name == null) ? null : _name.ToString(), (_guid == null) ? null : _guid.ToString());
    }
}
