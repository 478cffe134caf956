/*
 * Acts as a CompareNetObjects type comparer for pairs where both sides are exactly TProperty. It
 * judges them with the default equality comparer and records a difference only when the two values
 * are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class SameTypeComparer<TProperty> : BaseTypeComparer
{
    private static readonly Type PropertyType = typeof(TProperty);
    private static readonly IEqualityComparer<TProperty> DefaultEqualityComparer = EqualityComparer<TProperty>.Default;
    
    public SameTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Requires an exact type, so a subclass of TProperty on either side is left to other
        // comparers.
        return type1 == PropertyType && type2 == PropertyType;
    }

    public override void CompareType(CompareParms parms)
    {
        TProperty obj1;
        TProperty obj2;
        // If either side is null or is not a TProperty, the method returns without recording a
        // difference.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        if (parms.Object1 is TProperty tpObj1)
        {
            obj1 = tpObj1;
        }
        else
        {
            return;
        }
        
        if (parms.Object2 is TProperty tpObj2)
        {
            obj2 = tpObj2;
        }
        else
        {
            return;
        }
    
        if (DefaultEqualityComparer.Equals(obj1, obj2))
        {
            return;
        }

        AddDifference(parms);
    }
}
