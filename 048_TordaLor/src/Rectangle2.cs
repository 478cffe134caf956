/*
 * Holds four independently typed values, an origin pair plus a width and a height, as an immutable
 * value object. No arithmetic is done on them. The class only stores, compares, hashes and formats
 * the four fields in the order originX, originY, width, height.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Text;

/// <summary>
/// The type parameters are unconstrained, so a field may be null and the types need not be numeric.
/// </summary>
internal sealed class Rectangle2<TOriginX, TOriginY, TWidth, THeight>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TOriginX originX;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TOriginY originY;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TWidth width;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly THeight height;
    public TOriginX OriginX
    {
        get
        {
            return originX;
        }
    }
    
    public TOriginY OriginY
    {
        get
        {
            return originY;
        }
    }
    
    public TWidth Width
    {
        get
        {
            return width;
        }
    }
    
    public THeight Height
    {
        get
        {
            return height;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public Rectangle2(TOriginX x, TOriginY y, TWidth widthValue, THeight heightValue)
    {
        originX = x;
        originY = y;
        width = widthValue;
        height = heightValue;
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Rectangle2<TOriginX, TOriginY, TWidth, THeight> other = obj as Rectangle2<TOriginX, TOriginY, TWidth, THeight>;


        bool result;
        // A reference match returns true without any field checks.
        if (this != other)
        {
            bool hasOther;
            // hasOther is false only when the cast failed. If every field check passes, it stays
            // true and becomes the result.
            if (hasOther = (other != null))
            {
                // A mismatch on any field returns false at once. Null values compare equal to null
                // under the default comparer.
                if (!EqualityComparer<TOriginX>.Default.Equals(originX, other.originX))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TOriginY>.Default.Equals(originY, other.originY))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<TWidth>.Default.Equals(width, other.width))
                {
                    result = false;
                    return result;
                }
                if (!EqualityComparer<THeight>.Default.Equals(height, other.height))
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
        // After the seed product come four rounds of multiplying by -1521134295 and adding. For
        // example, swapping width and height of different hashes usually changes the result,
        // because each field sits at a different power of the multiplier.
        return (((unchecked(2010431320 * -1521134295) + EqualityComparer<TOriginX>.Default.GetHashCode(originX)) * -1521134295 + EqualityComparer<TOriginY>.Default.GetHashCode(originY)) * -1521134295 + EqualityComparer<TWidth>.Default.GetHashCode(width)) * -1521134295 + EqualityComparer<THeight>.Default.GetHashCode(height);
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Fields are passed in declaration order as text, with null kept as null, which
        // string.Format prints as empty text.
        return string.Format(null, StringTable.GetString(4666), new object[]
        {
            (originX == null) ? null : originX.ToString(),
            (originY == null) ? null : originY.ToString(),
            (width == null) ? null : width.ToString(),
            (height == null) ? null : height.ToString()
        });
    }
}
