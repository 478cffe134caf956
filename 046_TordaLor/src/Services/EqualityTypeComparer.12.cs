/*
 * Lets the CompareNetObjects comparer judge values of exactly type T by
 * EqualityComparer<T>.Default instead of walking their members. IsTypeMatch claims a pair only
 * when both runtime types equal T, and CompareType then records at most one difference.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);

    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public EqualityTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A pair where either side is null gets no difference from this comparer, even when only
        // one side is null.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        if (parms.Object1 is T first && parms.Object2 is T second)
        {
            if (!Comparer.Equals(first, second))
            {
                AddDifference(parms);
            }
        }
    }
}
