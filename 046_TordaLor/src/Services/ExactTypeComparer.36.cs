/*
 * Lets the CompareNetObjects pipeline compare a pair whose runtime types are both exactly T by
 * using T's default equality instead of walking members. A pair where either side is null or not a
 * T is skipped without recording a difference, and an unequal pair adds one difference to the
 * comparison.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ExpectedType = typeof(T);
    private static readonly IEqualityComparer<T> ItemsComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Type equality here is exact, so an instance of a class derived from T is not matched by
        // this comparer.
        return type1 == ExpectedType && type2 == ExpectedType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 is null || parms.Object2 is null) return;

        T left;
        var o = parms.Object1;
        if (o is T val)
        {
            left = val;
        }
        else
        {
            return;
        }

        T right;
        o = parms.Object2;
        if (o is T val2)
        {
            right = val2;
        }
        else
        {
            return;
        }

        if (!ItemsComparer.Equals(left, right))
        {
            base.AddDifference(parms);
        }
    }
}
