/*
 * Holds five generic values as one immutable record, set through the constructor and read through
 * get-only properties. Equality requires all five values to match, checked one after another. The
 * hash folds the same five values in the same order, so equal instances hash alike. ToString
 * places all five values into a format string looked up from StringTable.
 */
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Each of the five type parameters types exactly one field, so that field's type alone decides how
/// it is compared and hashed.
/// </summary>
internal sealed class WindowMatchCriteria<TIsActive, TMatchingWindowHandle, TActiveWindowTitle, TActiveWindowHandle, TActiveProcessId>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TIsActive _isActive;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TMatchingWindowHandle _matchingWindowHandle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TActiveWindowTitle _activeWindowTitle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TActiveWindowHandle _activeWindowHandle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TActiveProcessId _activeProcessId;

    public TIsActive IsActive
    {
        get { return _isActive; }
    }

    public TMatchingWindowHandle MatchingWindowHandle
    {
        get { return _matchingWindowHandle; }
    }

    public TActiveWindowTitle ActiveWindowTitle
    {
        get { return _activeWindowTitle; }
    }

    public TActiveWindowHandle ActiveWindowHandle
    {
        get { return _activeWindowHandle; }
    }

    public TActiveProcessId ActiveProcessId
    {
        get { return _activeProcessId; }
    }

    /// <summary>
    /// Arguments are stored in parameter order with no checks. Any value, including null for
    /// reference types, is accepted and kept unchanged for the instance's lifetime.
    /// </summary>
    [DebuggerHidden]
    public WindowMatchCriteria(TIsActive isActive, TMatchingWindowHandle matchingWindowHandle, TActiveWindowTitle activeWindowTitle, TActiveWindowHandle activeWindowHandle, TActiveProcessId activeProcessId)
    {
        _isActive = isActive;
        _matchingWindowHandle = matchingWindowHandle;
        _activeWindowTitle = activeWindowTitle;
        _activeWindowHandle = activeWindowHandle;
        _activeProcessId = activeProcessId;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        WindowMatchCriteria<TIsActive, TMatchingWindowHandle, TActiveWindowTitle, TActiveWindowHandle, TActiveProcessId> other = obj as WindowMatchCriteria<TIsActive, TMatchingWindowHandle, TActiveWindowTitle, TActiveWindowHandle, TActiveProcessId>;
        // A reference match returns true without reading any fields. Otherwise all five fields
        // must match in turn. An obj that is null, or belongs to a different generic
        // instantiation, fails the as cast and returns false.
        if (this != other)
        {
            if (other != null)
            {
                if (EqualityComparer<TIsActive>.Default.Equals(_isActive, other._isActive))
                {
                    if (EqualityComparer<TMatchingWindowHandle>.Default.Equals(_matchingWindowHandle, other._matchingWindowHandle))
                    {
                        if (EqualityComparer<TActiveWindowTitle>.Default.Equals(_activeWindowTitle, other._activeWindowTitle))
                        {
                            if (EqualityComparer<TActiveWindowHandle>.Default.Equals(_activeWindowHandle, other._activeWindowHandle))
                            {
                                return EqualityComparer<TActiveProcessId>.Default.Equals(_activeProcessId, other._activeProcessId);
                            }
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
        // After the seeded constant, five steps each multiply by -1521134295 and add the next
        // field's hash. A null field adds 0, because the default comparer hashes null to 0, but
        // its position still shapes the final value through the later multiplications.
        return ((((unchecked(-508218093 * -1521134295) + EqualityComparer<TIsActive>.Default.GetHashCode(_isActive)) * -1521134295 + EqualityComparer<TMatchingWindowHandle>.Default.GetHashCode(_matchingWindowHandle)) * -1521134295 + EqualityComparer<TActiveWindowTitle>.Default.GetHashCode(_activeWindowTitle)) * -1521134295 + EqualityComparer<TActiveWindowHandle>.Default.GetHashCode(_activeWindowHandle)) * -1521134295 + EqualityComparer<TActiveProcessId>.Default.GetHashCode(_activeProcessId);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Five values fill the looked-up format in field order. Any placeholder index above 4 in
        // that format would make string.Format throw a FormatException.
        return string.Format(null, StringTable.GetString(33073), (_isActive == null) ? null : _isActive.ToString(), (_matchingWindowHandle == null) ? null : _matchingWindowHandle.ToString(), (_activeWindowTitle == null) ? null : _activeWindowTitle.ToString(), (_activeWindowHandle == null) ? null : _activeWindowHandle.ToString(), (_activeProcessId == null) ? null : _activeProcessId.ToString());
    }
}
