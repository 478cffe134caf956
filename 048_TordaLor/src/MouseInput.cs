/*
 * Stores five values given at construction in readonly fields behind read-only properties.
 * Equality, hashing and text formatting each walk the five fields in declaration order, using the
 * default comparer for each type parameter. Two instances are therefore equal exactly when they
 * share a closed type and all five values match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Text;

internal sealed class MouseInput<TPositionX, TPositionY, TButton, TClicks, TDelta>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TPositionX positionX;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TPositionY positionY;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TButton button;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TClicks clicks;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TDelta delta;
    public TPositionX PositionX
    {
        get
        {
            return positionX;
        }
    }
    
    public TPositionY PositionY
    {
        get
        {
            return positionY;
        }
    }
    
    public TButton Button
    {
        get
        {
            return button;
        }
    }
    
    public TClicks Clicks
    {
        get
        {
            return clicks;
        }
    }
    
    public TDelta Delta
    {
        get
        {
            return delta;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public MouseInput(TPositionX x, TPositionY y, TButton buttonValue, TClicks clicksValue, TDelta deltaValue)
    {
        positionX = x;
        positionY = y;
        button = buttonValue;
        clicks = clicksValue;
        delta = deltaValue;
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Casts to the exact closed type. A null or differently typed obj leaves other null, and
        // the method returns false.
        MouseInput<TPositionX, TPositionY, TButton, TClicks, TDelta> other = obj as MouseInput<TPositionX, TPositionY, TButton, TClicks, TDelta>;


        bool result;
        // The same reference returns true at once, skipping all five comparisons.
        if (this != other)
        {
            bool hasOther;
            // hasOther is false only for null. After all five checks pass it is true, so it
            // doubles as the result.
            if (hasOther = (other != null))
            {
                // The first mismatch returns false immediately. The position fields are compared
                // before button, clicks and delta.
                if (!EqualityComparer<TPositionX>.Default.Equals(positionX, other.positionX))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TPositionY>.Default.Equals(positionY, other.positionY))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TButton>.Default.Equals(button, other.button))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TClicks>.Default.Equals(clicks, other.clicks))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TDelta>.Default.Equals(delta, other.delta))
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
        // Starts from the wrapped constant product, then five times multiplies by -1521134295 and
        // adds the next field's hash. Using the same comparers as Equals keeps equal instances on
        // equal hashes.
        return ((((unchecked(-1432914728 * -1521134295) + EqualityComparer<TPositionX>.Default.GetHashCode(positionX)) * -1521134295 + EqualityComparer<TPositionY>.Default.GetHashCode(positionY)) * -1521134295 + EqualityComparer<TButton>.Default.GetHashCode(button)) * -1521134295 + EqualityComparer<TClicks>.Default.GetHashCode(clicks)) * -1521134295 + EqualityComparer<TDelta>.Default.GetHashCode(delta);
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Passes the five fields in declaration order. Null fields go in as null and appear as
        // empty text.
        return string.Format(null, StringTable.GetString(4955), new object[]
        {
            (positionX == null) ? null : positionX.ToString(),
            (positionY == null) ? null : positionY.ToString(),
            (button == null) ? null : button.ToString(),
            (clicks == null) ? null : clicks.ToString(),
            (delta == null) ? null : delta.ToString()
        });
    }
}
