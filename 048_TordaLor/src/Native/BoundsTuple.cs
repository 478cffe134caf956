/*
 * Holds four read-only values of separately chosen generic types under the names X, Y, Width and
 * Height, and gives the holder value semantics. Equals compares the fields one by one with their
 * default comparers, GetHashCode folds the same fields in the same order so that equal instances
 * hash alike, and ToString prints them inside braces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TordaLor.Native;

internal sealed class BoundsTuple<TX, TY, TWidth, THeight>
{
    /// <summary>
    /// The backing fields are hidden from the debugger's variable view, so only the properties
    /// below show up there.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TX x;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TY y;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TWidth width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly THeight height;

    [DebuggerHidden]
    public BoundsTuple(TX X, TY Y, TWidth Width, THeight Height)
    {
        x = X;
        y = Y;
        width = Width;
        height = Height;
    }

    public THeight Height => height;

    public TWidth Width => width;
    public TX X => x;
    public TY Y => y;

    [DebuggerHidden]
    public override bool Equals(object? obj)
    {
        // With both operands typed as classes and no operator overload, != compares references, so
        // an instance equals itself at once; a null obj falls through and fails the type test.
        if (this != obj)
        {
            if (obj is    BoundsTuple<TX, TY, TWidth, THeight> other
                && EqualityComparer<TX>.Default.Equals(x, other.x)
                && EqualityComparer<TY>.Default.Equals(y, other.y)
                && EqualityComparer<TWidth>.Default.Equals(width, other.width))
            {
                return EqualityComparer<THeight>.Default.Equals(height, other.height);
            }

            return false;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // unchecked lets the repeated multiply-and-add wrap around on overflow instead of
        // throwing, even in a checked build.
        return unchecked((((2010431320 * -1521134295 + EqualityComparer<TX>.Default.GetHashCode(x))          * -1521134295 +
                 EqualityComparer<TY>.Default.GetHashCode(y))                                        * -1521134295 +
                EqualityComparer<TWidth>.Default.GetHashCode(width)) * -1521134295 +
               EqualityComparer<THeight>.Default.GetHashCode(height));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        string? obj = this.x?.ToString();
        string? obj2 = this.y?.ToString();
        string? obj3 = this.width?.ToString();
        string? obj4 = this.height?.ToString();
        return $"{{ X = {obj}, Y = {obj2}, Width = {obj3}, Height = {obj4} }}";
    }
}
