/*
 * Pairs a window handle value with a reason in an immutable object compared by value. Equals,
 * GetHashCode and ToString all take the handle first and the reason second.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Text;

internal sealed class WindowRejection<TWindowHandle, TReason>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TWindowHandle windowHandle;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TReason reason;
    public TWindowHandle WindowHandle
    {
        get
        {
            return windowHandle;
        }
    }
    
    public TReason Reason
    {
        get
        {
            return reason;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public WindowRejection(TWindowHandle windowHandleValue, TReason reasonValue)
    {
        windowHandle = windowHandleValue;
        reason = reasonValue;
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Null, another type or another instantiation leaves other null, and the method returns
        // false.
        WindowRejection<TWindowHandle, TReason> other = obj as WindowRejection<TWindowHandle, TReason>;


        bool result;
        // The same instance is equal to itself without comparing fields.
        if (this != other)
        {
            bool hasOther;
            if (hasOther = (other != null))
            {
                // The handle is compared before the reason, and the first mismatch returns false.
                if (!EqualityComparer<TWindowHandle>.Default.Equals(windowHandle, other.windowHandle))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TReason>.Default.Equals(reason, other.reason))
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
        // The handle hash is added after the seed product, the sum is multiplied again, and then
        // the reason hash is added. Runtime overflow wraps unless the build checks arithmetic.
        return (unchecked(-1696970030 * -1521134295) + EqualityComparer<TWindowHandle>.Default.GetHashCode(windowHandle)) * -1521134295 + EqualityComparer<TReason>.Default.GetHashCode(reason);
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Null fields are passed as null and formatted as empty text.
        return string.Format(null, StringTable.GetString(6083), new object[]
        {
            (windowHandle == null) ? null : windowHandle.ToString(),
            (reason == null) ? null : reason.ToString()
        });
    }
}
