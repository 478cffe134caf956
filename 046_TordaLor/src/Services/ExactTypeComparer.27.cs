/*
 * Compares two objects only when both runtime types are exactly T, and reports a difference when
 * T's default equality comparer says they differ. IsTypeMatch decides which pairs reach
 * CompareType, and CompareType skips nulls and values that are not T.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> EqualityComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Type equality is exact, so a pair where either side is a subclass of T is left to other
        // comparers.
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // If either is null, return
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T left || parms.Object2 is not T right)
        {
            return;
        }

        // At most one difference is added per compared pair.
        if (!EqualityComparer.Equals(left, right))
        {
            AddDifference(parms);
        }
    }
}
