/*
 * Lets a CompareNetObjects comparison treat values of exactly type T as single units. The root
 * comparer asks IsTypeMatch, and on a match CompareType checks the pair with T's default equality,
 * recording one difference when they are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> EqualityComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both runtime types must equal T itself, so subclasses of T do not match.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, nothing is recorded here.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T first || parms.Object2 is not T second)
        {
            return;
        }

        if (EqualityComparer.Equals(first, second))
        {
            return;
        }

        AddDifference(parms);
    }
}
