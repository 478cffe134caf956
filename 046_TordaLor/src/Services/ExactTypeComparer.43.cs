/*
 * Handles CompareNetObjects comparisons when both runtime types are exactly T, so subclasses of T
 * are not matched. It records a difference when EqualityComparer<T>.Default reports the two values
 * unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

#nullable enable

internal sealed class ExactTypeComparer<T>(RootComparer rootComparer) : BaseTypeComparer(rootComparer)
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public sealed override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == TargetType && type2 == TargetType;
    }

    public sealed override void CompareType(CompareParms parms)
    {
        // A null on either side returns without recording a difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T expected || parms.Object2 is not T actual)
        {
            return;
        }

        if (ValueComparer.Equals(expected, actual))
        {
            return;
        }

        // Reached when both sides are non-null T values that the default equality comparer reports
        // as unequal.
        AddDifference(parms);
    }
}
