/*
 * Adds a CompareNetObjects comparer for one type T: it claims a pair only when both runtime types
 * are exactly T, and records a difference when T's default equality comparer finds the two values
 * unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TimeSpanType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public GenericTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == TimeSpanType && type2 == TimeSpanType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, the comparison returns without recording a difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T lhs || parms.Object2 is not T rhs)
        {
            return;
        }

        if (Comparer.Equals(lhs, rhs))
        {
            return;
        }

        AddDifference(parms);
    }
}
