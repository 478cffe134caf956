/*
 * Keeps four generic values together as an immutable object with content-based equality. The
 * constructor fixes the values, and the lower-case properties return them. Equals, GetHashCode and
 * ToString each walk the four fields in declaration order.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class WindowPlacement<TFlags, TShowCmd, TPtMaxPosition, TPtMinPosition>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFlags _flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TShowCmd _showCmd;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TPtMaxPosition _ptMaxPosition;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TPtMinPosition _ptMinPosition;

    /// <summary>
    /// These read-only properties are the public view of the fields. No setters exist, so the
    /// values never change after construction.
    /// </summary>
    public TFlags flags
    {
        get { return _flags; }
    }

    public TShowCmd showCmd
    {
        get { return _showCmd; }
    }

    public TPtMaxPosition ptMaxPosition
    {
        get { return _ptMaxPosition; }
    }

    public TPtMinPosition ptMinPosition
    {
        get { return _ptMinPosition; }
    }

    [DebuggerHidden]
    public WindowPlacement(TFlags flags, TShowCmd showCmd, TPtMaxPosition ptMaxPosition, TPtMinPosition ptMinPosition)
    {
        _flags = flags;
        _showCmd = showCmd;
        _ptMaxPosition = ptMaxPosition;
        _ptMinPosition = ptMinPosition;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        WindowPlacement<TFlags, TShowCmd, TPtMaxPosition, TPtMinPosition> other = obj as WindowPlacement<TFlags, TShowCmd, TPtMaxPosition, TPtMinPosition>;
        // Two distinct instances holding the same four values are equal. The nested checks stop at
        // the first unequal field, going from flags through ptMinPosition.
        if (this != other)
        {
            if (other != null)
            {
                if (EqualityComparer<TFlags>.Default.Equals(_flags, other._flags))
                {
                    if (EqualityComparer<TShowCmd>.Default.Equals(_showCmd, other._showCmd))
                    {
                        if (EqualityComparer<TPtMaxPosition>.Default.Equals(_ptMaxPosition, other._ptMaxPosition))
                        {
                            return EqualityComparer<TPtMinPosition>.Default.Equals(_ptMinPosition, other._ptMinPosition);
                        }
                    }
                }
            }
            return false;
        }
        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The four fields fold in declaration order. The unchecked keyword covers only the seed
        // product, so the remaining arithmetic wraps on overflow only when the project compiles
        // without overflow checking, which is the C# default.
        return (((unchecked(-1295960166 * -1521134295) + EqualityComparer<TFlags>.Default.GetHashCode(_flags)) * -1521134295 + EqualityComparer<TShowCmd>.Default.GetHashCode(_showCmd)) * -1521134295 + EqualityComparer<TPtMaxPosition>.Default.GetHashCode(_ptMaxPosition)) * -1521134295 + EqualityComparer<TPtMinPosition>.Default.GetHashCode(_ptMinPosition);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Each null field is passed to string.Format as a null argument, so it shows as empty text
        // in the result instead of causing an exception.
        return string.Format(null, StringTable.GetString(33222), (_flags == null) ? null : _flags.ToString(), (_showCmd == null) ? null : _showCmd.ToString(), (_ptMaxPosition == null) ? null : _ptMaxPosition.ToString(), (_ptMinPosition == null) ? null : _ptMinPosition.ToString());
    }
}
