/*
 * Acts as a compare-objects type comparer for exactly T. It claims a pair only when both runtime
 * types equal T, then uses T's default equality and records a difference when they disagree.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);

    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public EqualityTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side returns without recording a difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T object1 || parms.Object2 is not T object2)
        {
            return;
        }

        if (Comparer.Equals(object1, object2))
        {
            return;
        }

        AddDifference(parms);
    }
}
