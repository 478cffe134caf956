/*
 * A CompareNetObjects type comparer that only handles pairs whose runtime types are both exactly
 * T. It decides equality with EqualityComparer<T>.Default and records one difference when the
 * values are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SameTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type comparedType = typeof(T);
    private static readonly IEqualityComparer<T> equalityComparer = EqualityComparer<T>.Default;

    public SameTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // This is an exact type check, so subclasses of T and mixed pairs are left to other
        // comparers.
        return type1 == comparedType && type2 == comparedType;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // If either side is not a T, including null, the method returns without recording a
        // difference.
        if (parms.Object1 is not T first || parms.Object2 is not T second)
        {
            return;
        }

        if (equalityComparer.Equals(first, second))
        {
            return;
        }

        AddDifference(parms);
    }
}
