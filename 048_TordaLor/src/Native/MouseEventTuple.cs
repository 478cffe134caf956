/*
 * Holds five read-only values of separately chosen generic types, named X, Y, Button, Clicks and
 * Delta, with value equality, a hash built from the same fields and a braced text form. Instances
 * cannot be changed after construction, so an instance's hash stays stable while it sits in a
 * hash-based collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Diagnostics = System.Diagnostics;

namespace TordaLor.Native;

internal sealed class MouseEventTuple<TX, TY, TButton, TClicks, TDelta>
{
    [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TX x;
    [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TY y;
    [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TButton button;
    [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TClicks clicks;
    [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TDelta delta;

    /// <summary>
    /// Arguments are copied into the fields unchanged and in order, with no range or null checks.
    /// </summary>
    [Diagnostics.DebuggerHidden]
    public MouseEventTuple(TX X, TY Y, TButton Button, TClicks Clicks, TDelta Delta)
    {
        x = X;
        y = Y;
        button = Button;
        clicks = Clicks;
        delta = Delta;
    }

    public TButton Button => button;

    public TClicks Clicks => clicks;

    public TDelta Delta => delta;

    public TX X => x;

    public TY Y => y;

    [Diagnostics.DebuggerHidden]
    public override bool Equals(object? obj)
    {
        // A reference match returns true straight away, while a null obj is always unequal because
        // it fails the type test below.
        if (this != obj)
        {
            // Fields are compared in the order X, Y, Button, Clicks and then Delta, each with its
            // type's default comparer, so a type that overrides Equals is compared by that
            // override rather than by reference.
            if (obj is MouseEventTuple<TX, TY, TButton, TClicks, TDelta> other
                && EqualityComparer<TX>.Default.Equals(x, other.x)
                && EqualityComparer<TY>.Default.Equals(y, other.y)
                && EqualityComparer<TButton>.Default.Equals(button, other.button)
                && EqualityComparer<TClicks>.Default.Equals(clicks, other.clicks))
            {
                return EqualityComparer<TDelta>.Default.Equals(delta, other.delta);
            }

            return false;
        }

        return true;
    }

    [Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // The running value starts from a fixed seed and is multiplied before each field's hash is
        // added. With unchecked, any overflow wraps instead of raising an exception.
        return unchecked(((((-1432914728 * -1521134295 + EqualityComparer<TX>.Default.GetHashCode(x)) * -1521134295 +
                  EqualityComparer<TY>.Default.GetHashCode(y)) * -1521134295 +
                 EqualityComparer<TButton>.Default.GetHashCode(button)) * -1521134295 +
                EqualityComparer<TClicks>.Default.GetHashCode(clicks)) * -1521134295 +
               EqualityComparer<TDelta>.Default.GetHashCode(delta));
    }

    [Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // A null field is printed as empty text. For example, X = 3, Y = 4, a null Button, Clicks
        // = 1 and Delta = 0 produce "{ X = 3, Y = 4, Button = , Clicks = 1, Delta = 0 }".
        string? obj = this.x?.ToString();
        string? obj2 = this.y?.ToString();
        string? obj3 = this.button?.ToString();
        string? obj4 = this.clicks?.ToString();
        string? obj5 = this.delta?.ToString();
        return $"{{ X = {obj}, Y = {obj2}, Button = {obj3}, Clicks = {obj4}, Delta = {obj5} }}";
    }
}
