/*
 * Immutable record of a process's exit code, exit time, run time and start time that behaves as a
 * value. Equals, GetHashCode and ToString each walk the four members in the same order, ExitCode
 * first and StartTime last. Objects built from equal values are therefore interchangeable in
 * hashed collections and print the same.
 */
using System;
using System.Collections.Generic;

internal sealed class ProcessTiming<TExitCode, TExitTime, TRunTime, TStartTime>
{
    public TExitCode ExitCode { get; }

    public TExitTime ExitTime { get; }

    public TRunTime RunTime { get; }

    public TStartTime StartTime { get; }

    public ProcessTiming(TExitCode exitCode, TExitTime exitTime, TRunTime runTime, TStartTime startTime)
    {
        ExitCode = exitCode;
        ExitTime = exitTime;
        RunTime = runTime;
        StartTime = startTime;
    }

    public override bool Equals(object? obj)
    {
        // Reference identity is a quick yes; otherwise the type test below rejects null and other
        // classes.
        if (this == obj)
        {
            return true;
        }

        return
            obj is ProcessTiming<TExitCode, TExitTime, TRunTime, TStartTime> other
            && EqualityComparer<TExitCode>.Default.Equals(ExitCode, other.ExitCode)
            && EqualityComparer<TExitTime>.Default.Equals(ExitTime, other.ExitTime)
            && EqualityComparer<TRunTime>.Default.Equals(RunTime, other.RunTime)
            && EqualityComparer<TStartTime>.Default.Equals(StartTime, other.StartTime);
    }

    public override int GetHashCode()
    {
        // Starts from 1907451761 times -1521134295 plus the ExitCode hash. Each later member
        // multiplies the running total by -1521134295 and adds its own hash, with StartTime added
        // last.
        return
            (
                (
                    (
                        (
                            unchecked(
                                (
                                    (1907451761 * -1521134295) + EqualityComparer<TExitCode>.Default.GetHashCode(ExitCode)
                                ) * -1521134295
                            )
                        ) + EqualityComparer<TExitTime>.Default.GetHashCode(ExitTime)
                    ) * -1521134295
                ) + EqualityComparer<TRunTime>.Default.GetHashCode(RunTime)
            ) * -1521134295
            + EqualityComparer<TStartTime>.Default.GetHashCode(StartTime);
    }

    public override string ToString()
    {
        return string.Format(
            null,
            ResourceStrings.GetString(7102),
            ExitCode?.ToString(),
            ExitTime?.ToString(),
            RunTime?.ToString(),
            StartTime?.ToString());
    }
}
