/*
 * Hooks into Compare-NET-Objects so that values of TValueObject are judged by that type's default
 * equality as a whole. IsTypeMatch claims a pair only when both runtime types are exactly
 * TValueObject, so subclasses are not matched. CompareType then adds a difference only for two
 * non-null instances that are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ValueObjectTypeComparer<TValueObject> : BaseTypeComparer
{
    private static readonly Type expectedObjectType = typeof(TValueObject);
    private static readonly IEqualityComparer<TValueObject> Comparer = EqualityComparer<TValueObject>.Default;

    public ValueObjectTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == expectedObjectType && type2 == expectedObjectType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this comparer records nothing.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not TValueObject a || parms.Object2 is not TValueObject b)
        {
            return;
        }

        if (Comparer.Equals(a, b))
        {
            return;
        }
            
        AddDifference(parms);
    }
}
