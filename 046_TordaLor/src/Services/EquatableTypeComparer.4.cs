/*
 * Plugs into the CompareNetObjects comparison pipeline for exactly one type T: it claims a pair
 * only when both runtime types are exactly T, and records a difference when
 * EqualityComparer<T>.Default reports the two values unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EquatableTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type WorkingType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public EquatableTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == WorkingType && type2 == WorkingType;
    }

    public override void CompareType(CompareParms parms)
    {
        // Either side being null records nothing, so null against a non-null value passes as equal
        // here.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T typed1 ||
            parms.Object2 is not T typed2)
        {
            return;
        }
            
        if (Comparer.Equals(typed1, typed2))
        {
            return;
        }
                
        AddDifference(parms);
    }
}
