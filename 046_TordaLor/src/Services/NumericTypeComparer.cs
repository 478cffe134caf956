/*
 * Plugs into Compare-NET-Objects as a comparer for exactly one type T, and records a difference
 * only when both values are non-null instances of T that are unequal under T's default equality.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class NumericTypeComparer<T> : BaseTypeComparer
{
    public NumericTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both sides must be exactly T; a derived type is not claimed by this comparer.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // A null on either side records no difference here.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T first)
        {
            return;
        }

        if (parms.Object2 is not T second)
        {
            return;
        }

        if (ValueComparer.Equals(first, second))
        {
            return;
        }

        base.AddDifference(parms);
    }

    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;
}
