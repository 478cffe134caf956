/*
 * Pairs a WindowHandle with a Reason as two read-only values with value equality, an
 * order-dependent combined hash and a braced text form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TordaLor.Native;

internal sealed class WindowHandleWithReason<TWindowHandle, TReason>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TWindowHandle windowHandle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TReason reason;

    /// <summary>
    /// No checks are made, so null or default arguments are kept as they are.
    /// </summary>
    [DebuggerHidden]
    public WindowHandleWithReason(TWindowHandle WindowHandle, TReason Reason)
    {
        windowHandle = WindowHandle;
        reason = Reason;
    }

    public TReason Reason => reason;

    public TWindowHandle WindowHandle => windowHandle;

    [DebuggerHidden]
    public override bool Equals(object? obj)
    {
        // This reference test lets an instance equal itself at once; a null obj fails the type
        // test below and yields false.
        if (this != obj)
        {
            // WindowHandle is compared first and Reason only after it matches. Unlike the
            // reason-first pair type, the member order here is reversed in both Equals and
            // GetHashCode.
            if (obj is WindowHandleWithReason<TWindowHandle, TReason> other && EqualityComparer<TWindowHandle>.Default.Equals(windowHandle, other.windowHandle))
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
        // The multiply-and-add wraps under unchecked. Equal instances give equal hashes because
        // both members pass through the same default comparers used by Equals.
        return unchecked((-1696970030 * -1521134295 + EqualityComparer<TWindowHandle>.Default.GetHashCode(windowHandle)) * -1521134295 +
               EqualityComparer<TReason>.Default.GetHashCode(reason));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        string? obj = this.windowHandle?.ToString();
        string? obj2 = this.reason?.ToString();
        return $"{{ WindowHandle = {obj}, Reason = {obj2} }}";
    }
}
