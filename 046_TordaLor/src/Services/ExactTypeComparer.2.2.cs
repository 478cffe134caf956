/*
 * A CompareNetObjects rule that claims only pairs whose types both equal T exactly and records one
 * difference when EqualityComparer<T>.Default says the two values are not equal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);

    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Types derived from T do not match here, so such pairs are left to other comparers.
        return type1 == ComparedType && type2 == ComparedType;
    }
    
    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // If either side is null, this returns without recording anything.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T first || parms.Object2 is not T second)
        {
            return;
        }

        if (!ValueComparer.Equals(first, second))
        {
            AddDifference(parms);
        }
    }
}
