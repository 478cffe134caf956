/*
 * Holds an immutable pair of a reason value and a foreground window value, and compares them by
 * value. The constructor sets both readonly fields once, and the properties only read them back.
 * Equals, GetHashCode and ToString each combine the two fields in the same order, reason first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Text;

/// <summary>
/// Both type parameters are unconstrained, so either field may be null. Every member below handles
/// null through EqualityComparer or an explicit null check.
/// </summary>
internal sealed class ForegroundRejection<TReason, TForegroundWindow>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TReason reason;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TForegroundWindow foregroundWindow;
    public TReason Reason
    {
        get
        {
            return reason;
        }
    }
    
    public TForegroundWindow ForegroundWindow
    {
        get
        {
            return foregroundWindow;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public ForegroundRejection(TReason reasonValue, TForegroundWindow foregroundWindowValue)
    {
        reason = reasonValue;
        foregroundWindow = foregroundWindowValue;
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Casting to the exact closed generic type means an instance built with different type
        // arguments never compares equal, even when the stored values match.
        ForegroundRejection<TReason, TForegroundWindow> other = obj as ForegroundRejection<TReason, TForegroundWindow>;


        bool result;
        // This is a reference comparison. When other is this same instance, the field checks are
        // skipped and the result is true.
        if (this != other)
        {
            bool hasOther;
            // A failed cast leaves other null, so hasOther and the result are both false.
            if (hasOther = (other != null))
            {
                if (!EqualityComparer<TReason>.Default.Equals(reason, other.reason))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TForegroundWindow>.Default.Equals(foregroundWindow, other.foregroundWindow))
                {
                    result = false;
                    return result;
                }
            }
            result = hasOther;
        }
        else
        {
            result = true;
        }
        return result;
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Starts from the seed times -1521134295, then multiplies by that factor again and adds
        // the window hash. Only the constant product is marked unchecked, because it would
        // otherwise be a compile-time overflow error. The runtime arithmetic wraps unless overflow
        // checking is on for the build. Equals uses the same comparers, so equal pairs hash equal.
        return (unchecked(1491232539 * -1521134295) + EqualityComparer<TReason>.Default.GetHashCode(reason)) * -1521134295 + EqualityComparer<TForegroundWindow>.Default.GetHashCode(foregroundWindow);
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Null fields pass as null, which string.Format writes as empty text. The null provider
        // means the current culture formats the result.
        return string.Format(null, StringTable.GetString(4511), new object[]
        {
            (reason == null) ? null : reason.ToString(),
            (foregroundWindow == null) ? null : foregroundWindow.ToString()
        });
    }
}
