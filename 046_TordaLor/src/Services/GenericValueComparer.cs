/*
 * Plugs a value-equality check for the exact type TEnchantment into a CompareNetObjects
 * comparison. The library first asks IsTypeMatch whether this comparer handles a pair of types,
 * then calls CompareType. CompareType records a difference only when both objects are non-null
 * TEnchantment values that the default equality comparer finds unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericValueComparer<TEnchantment> : BaseTypeComparer
{
    private static readonly Type EnchantmentType = typeof(TEnchantment);
    private static readonly IEqualityComparer<TEnchantment> EnchantmentEqualityComparer = EqualityComparer<TEnchantment>.Default;

    public GenericValueComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both declared types must equal TEnchantment exactly, so a derived type on either side is
        // not matched.
        return type1 == EnchantmentType && type2 == EnchantmentType;
    }

    public override void CompareType(CompareParms parms)
    {
        // When either side is null, the method returns without recording a difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not TEnchantment a || parms.Object2 is not TEnchantment b)
        {
            return;
        }
            
        if (EnchantmentEqualityComparer.Equals(a, b))
        {
            return;
        }
            
        AddDifference(parms);
    }
}
