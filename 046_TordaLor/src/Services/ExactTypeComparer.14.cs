/*
 * Acts as a CompareNetObjects type comparer that claims a pair only when both runtime types are
 * exactly T, not subclasses. It reports a difference when T's default equality comparer says the
 * two values are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this comparer returns without adding any difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is T value1 && parms.Object2 is T value2 && !ValueComparer.Equals(value1, value2))
        {
            AddDifference(parms);
        }
    }
}
