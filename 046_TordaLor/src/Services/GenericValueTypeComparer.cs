/*
 * Lets CompareNetObjects compare values of one exact type T: it claims a pair only when both
 * runtime types equal T, and records a difference when EqualityComparer<T>.Default finds them
 * unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericValueTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public GenericValueTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side, or an object that is not a T, adds no difference here.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T first || parms.Object2 is not T second)
        {
            return;
        }

        if (Comparer.Equals(first, second))
        {
            return;
        }

        base.AddDifference(parms);
    }
}
