/*
 * Plugs a per-type comparer into the CompareNetObjects root comparer. It claims a pair only when
 * both runtime types are exactly TValue, then records a difference when
 * EqualityComparer<TValue>.Default reports the two values unequal.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class CompareNetObjectsTypeComparerGeneric<TValue> : BaseTypeComparer
{
    private static readonly Type supportedType = typeof(TValue);
    private static readonly System.Collections.Generic.IEqualityComparer<TValue> comparer = System.Collections.Generic.EqualityComparer<TValue>.Default;

    public CompareNetObjectsTypeComparerGeneric(RootComparer rootComparer) : base(rootComparer)
    {
    }

    /// <summary>
    /// This uses exact type equality, so a subclass of TValue is not matched by this comparer.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == supportedType && type2 == supportedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, the method returns without adding a difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        TValue val1;
        if (parms.Object1 is not TValue)
        {
            val1 = default;
        }
        else
        {
            val1 = parms.Object1 is TValue value ? value : default;
        }

        TValue val2;
        if (parms.Object2 is not TValue)
        {
            val2 = default;
        }
        else
        {
            val2 = parms.Object2 is TValue value ? value : default;
        }
        if (comparer.Equals(val1, val2))
        {
            return; // items are equal
        }

        AddDifference(parms);
    }
}
