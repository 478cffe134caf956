/*
 * Plugs into CompareNetObjects a comparer for pairs whose runtime types are both exactly T, and
 * records a difference when EqualityComparer<T>.Default reports the two values unequal. Pairs with
 * a null or a non-T value on either side are skipped without recording anything.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.Reports;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;
    
    public EqualityTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // The match is exact, so a subclass of T on either side is not handled here.
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T left || parms.Object2 is not T right)
        {
            return;
        }
        
        // Equal values return early, so AddDifference runs only on a real mismatch.
        if(Comparer.Equals(left, right)) {
            return;
        }
        AddDifference(parms);
    }
}
