/*
 * Groups an exit code, exit time, run time and start time into one immutable value. The
 * constructor takes them in that order, and Equals, GetHashCode and ToString all use the same
 * order. Callers must therefore pass arguments positionally, with exit code first and start time
 * last. Equality is field by field under default comparers, and the hash combines all four field
 * hashes.
 */
using System;
using System.Diagnostics;

internal sealed class ProcessTimes<TExitCode, TExitTime, TRunTime, TStartTime>
{
    /// <summary>
    /// Backing fields are hidden in the debugger, leaving the properties as the visible view.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExitCode _exitCode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExitTime _exitTime;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TRunTime _runTime;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TStartTime _startTime;

    public TExitCode ExitCode => _exitCode;

    public TExitTime ExitTime => _exitTime;

    public TRunTime RunTime => _runTime;

    public TStartTime StartTime => _startTime;

    [DebuggerHidden]
    public ProcessTimes(TExitCode exitCode, TExitTime exitTime, TRunTime runTime, TStartTime startTime)
    {
        _exitCode = exitCode;
        _exitTime = exitTime;
        _runTime = runTime;
        _startTime = startTime;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        if (this == obj)
        {
            return true;
        }

        // A null or differently typed obj stops here with false.
        if (!(obj is ProcessTimes<TExitCode, TExitTime, TRunTime, TStartTime> other))
        {
            return false;
        }

        // Comparison stops at the first unequal field, checking exit code, exit time, run time,
        // then start time.
        if (!System.Collections.Generic.EqualityComparer<TExitCode>.Default.Equals(_exitCode, other._exitCode))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TExitTime>.Default.Equals(_exitTime, other._exitTime))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TRunTime>.Default.Equals(_runTime, other._runTime))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TStartTime>.Default.Equals(_startTime, other._startTime))
        {
            return false;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // For field hashes a, b, c and d, multiplier m and seed S, the result is (((S*m + a)*m +
        // b)*m + c)*m + d. So a is scaled the most and d is added last.
        return (((((unchecked((1907451761 * -1521134295) + System.Collections.Generic.EqualityComparer<TExitCode>.Default.GetHashCode(_exitCode)) * -1521134295) + System.Collections.Generic.EqualityComparer<TExitTime>.Default.GetHashCode(_exitTime)) * -1521134295) + System.Collections.Generic.EqualityComparer<TRunTime>.Default.GetHashCode(_runTime)) * -1521134295) + System.Collections.Generic.EqualityComparer<TStartTime>.Default.GetHashCode(_startTime);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(12294), new object[4]
        {
            (_exitCode == null) ? ((object)null) : _exitCode.ToString(),
            (_exitTime == null) ? ((object)null) : _exitTime.ToString(),
            (_runTime == null) ? ((object)null) : _runTime.ToString(),
            (_startTime == null) ? ((object)null) : _startTime.ToString()
        });
    }
}
