/*
 * Immutable pair of an exit time and an exit code with value equality, so records for the same
 * time and code compare equal and share a hash.
 */
using System;
using System.Collections.Generic;

internal sealed class ExitRecord<TL, TR>
{
    public TL ExitTime { get; }

    public TR ExitCode { get; }

    public ExitRecord(TL exitTime, TR exitCode)
    {
        ExitTime = exitTime;
        ExitCode = exitCode;
    }

    public override bool Equals(object? obj)
    {
        if (this == obj)
        {
            return true;
        }

        return obj is ExitRecord<TL, TR> other
            && EqualityComparer<TL>.Default.Equals(ExitTime, other.ExitTime)
            && EqualityComparer<TR>.Default.Equals(ExitCode, other.ExitCode);
    }

    public override int GetHashCode()
    {
        // Seeds with a constant, then mixes in ExitTime before ExitCode, and a null member
        // contributes the default comparer's hash for null.
        return (unchecked(-641175562 * -1521134295) + EqualityComparer<TL>.Default.GetHashCode(ExitTime)) * -1521134295 + EqualityComparer<TR>.Default.GetHashCode(ExitCode);
    }

    public override string ToString()
    {
        return string.Format(null, ResourceStrings.GetString(7059), ExitTime?.ToString(), ExitCode?.ToString());
    }
}
