/*
 * Pairs an exit time with an exit code as a read-only object with value equality. Equals,
 * GetHashCode and ToString all read the two fields in the order time, then code, and a resource
 * format string supplies the text layout.
 */
using System;
using System.Diagnostics;

internal sealed class ExitInfo<TExitTime, TExitCode>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExitTime _exitTime;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExitCode _exitCode;

    /// <summary>
    ///   Gets the first item pair value.
    /// </summary>
    public TExitTime ExitTime => _exitTime;

    /// <summary>
    ///   Gets the second item pair value.
    /// </summary>
    public TExitCode ExitCode => _exitCode;

    [DebuggerHidden]
    public ExitInfo(TExitTime exitTime, TExitCode exitCode)
    {
        _exitTime = exitTime;
        _exitCode = exitCode;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Reference identity ends the check early. Otherwise a null obj or a different
        // instantiation, such as ExitInfo<long, int> against ExitInfo<DateTime, int>, fails the
        // type test below and returns false.
        if (this == obj)
        {
            return true;
        }

        if (!(obj is ExitInfo<TExitTime, TExitCode> other))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TExitTime>.Default.Equals(_exitTime, other._exitTime))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TExitCode>.Default.Equals(_exitCode, other._exitCode))
        {
            return false;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Equal instances always produce equal hashes, because this method uses the same default
        // comparers as Equals.
        return (unchecked((-641175562 * -1521134295) + System.Collections.Generic.EqualityComparer<TExitTime>.Default.GetHashCode(_exitTime)) * -1521134295) + System.Collections.Generic.EqualityComparer<TExitCode>.Default.GetHashCode(_exitCode);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(12895), new object[2]
        {
            (_exitTime == null) ? ((object)null) : _exitTime.ToString(),
            (_exitCode == null) ? ((object)null) : _exitCode.ToString()
        });
    }
}
