/*
 * Plugs into a CompareNetObjects root comparer to handle pairs whose runtime types are both
 * exactly T. It compares them with the default equality comparer for T and records a difference
 * only when they are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public GenericTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type equality, so a subclass of T or a nullable wrapper does not match and is left
        // to other comparers.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        // Both sides are non-null here, so the pattern checks only unbox or cast them to T for the
        // typed Equals call.
        if (parms.Object1 is not T first || parms.Object2 is not T second)
        {
            return;
        }

        if (ValueComparer.Equals(first, second))
        {
            return;
        }

        AddDifference(parms);
    }
}
