/*
 * Wraps one read-only value named Reason so that two wrappers compare, hash and print by that
 * value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TordaLor.Native;

internal sealed class ReasonTuple<TReason>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TReason reason;

    [DebuggerHidden]
    public ReasonTuple(TReason Reason)
    {
        reason = Reason;
    }

    public TReason Reason => reason;

    [DebuggerHidden]
    public override bool Equals(object? obj)
    {
        // Same reference means equal. Otherwise only a wrapper with exactly the same TReason can
        // match, and two null reasons count as equal.
        if (this != obj)
        {
            if (obj is ReasonTuple<TReason> other)
            {
                return EqualityComparer<TReason>.Default.Equals(reason, other.reason);
            }

            return false;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The hash is the reason's hash shifted by a fixed multiply-and-add that is allowed to
        // wrap. A null reason therefore still hashes without throwing.
        return unchecked(604355816 * -1521134295 + EqualityComparer<TReason>.Default.GetHashCode(reason));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        string? obj = this.reason?.ToString();
        return $"{{ Reason = {obj} }}";
    }
}
