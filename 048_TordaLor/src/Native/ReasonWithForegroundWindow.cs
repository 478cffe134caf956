/*
 * Pairs a Reason with a ForegroundWindow value, both read-only and of separately chosen generic
 * types. Two pairs are equal only when both members match, and the hash mixes the two members in
 * that same order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Diagnostics = System.Diagnostics;

namespace TordaLor.Native;

internal sealed class ReasonWithForegroundWindow<TReason, TForegroundWindow>
{
    [DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TReason reason;
    [DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TForegroundWindow foregroundWindow;

    /// <summary>
    /// Both values are stored as passed, so a null or default member is allowed and takes part in
    /// equality like any other value.
    /// </summary>
    [Diagnostics.DebuggerHidden]
    public ReasonWithForegroundWindow(TReason Reason, TForegroundWindow ForegroundWindow)
    {
        reason = Reason;
        foregroundWindow = ForegroundWindow;
    }

    public TForegroundWindow ForegroundWindow => foregroundWindow;

    public TReason Reason => reason;

    [Diagnostics.DebuggerHidden]
    public override bool Equals(object? obj)
    {
        // The != compares references, so comparing an instance with itself returns true without
        // checking members.
        if (this != obj)
        {
            // Reason is checked first, and ForegroundWindow is compared only if the reasons match
            // and obj has the same two type arguments.
            if (obj is ReasonWithForegroundWindow<TReason, TForegroundWindow> other && EqualityComparer<TReason>.Default.Equals(reason, other.reason))
            {
                return EqualityComparer<TForegroundWindow>.Default.Equals(foregroundWindow, other.foregroundWindow);
            }

            return false;
        }

        return true;
    }

    [Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Order matters: the reason's hash is multiplied once more than the window's, so swapping
        // the two values generally changes the result.
        return unchecked((1491232539 * -1521134295 + EqualityComparer<TReason>.Default.GetHashCode(reason)) * -1521134295 +
               EqualityComparer<TForegroundWindow>.Default.GetHashCode(foregroundWindow));
    }

    [Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // A null member prints as empty text instead of throwing.
        string? obj = this.reason?.ToString();
        string? obj2 = this.foregroundWindow?.ToString();
        return $"{{ Reason = {obj}, ForegroundWindow = {obj2} }}";
    }
}
