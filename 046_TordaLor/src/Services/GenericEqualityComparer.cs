/*
 * Plugs into the CompareNetObjects pipeline so that values whose runtime type is exactly TKey are
 * compared with TKey's default equality instead of member by member; the root comparer asks
 * IsTypeMatch first, then CompareType records a difference only when both values are present and
 * unequal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class GenericEqualityComparer<TKey> : BaseTypeComparer where TKey : notnull
{
    private static readonly Type TKeyType = typeof(TKey);
    private static readonly IEqualityComparer<TKey> Comparer = EqualityComparer<TKey>.Default;

    public GenericEqualityComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact match only: derived types or a mixed pair fall through to other comparers.
        return type1 == TKeyType && type2 == TKeyType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }
        
        if (parms.Object1 is not TKey value1 || parms.Object2 is not TKey value2)
        {
            return;
        }
            
        if (Comparer.Equals(value1, value2))
        {
            return;
        }

        AddDifference(parms);
    }
}
