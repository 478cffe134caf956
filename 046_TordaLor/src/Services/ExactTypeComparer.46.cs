/*
 * Lets CompareNetObjects compare values of exactly type T with EqualityComparer<T>.Default,
 * recording a difference only when both sides are non-null instances of T that compare unequal.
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

    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Uses exact type equality, so a derived type or a mixed pair is not matched and is left
        // to other comparers.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }
        if (parms.Object1 is not T a || parms.Object2 is not T b)
        {
            return;
        }
        if (ValueComparer.Equals(a, b))
        {
            return;
        }
        AddDifference(parms);
    }
}
