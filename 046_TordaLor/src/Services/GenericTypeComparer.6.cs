/*
 * Plugs a custom rule into CompareNetObjects that compares values of exactly TComparedType with
 * the type's default equality comparer instead of walking their members. The root comparer asks
 * IsTypeMatch whether this comparer applies, then calls CompareType, which records a difference
 * only when both values are non-null, both are TComparedType and they are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericTypeComparer<TComparedType> : BaseTypeComparer
{
    /// <summary>
    /// Cached once per closed generic type, so each TComparedType gets its own pair of static
    /// fields.
    /// </summary>
    private static readonly Type _typeOfTComparedType = typeof(TComparedType);
    /// <summary>
    /// Default comparer uses IEquatable&lt;T&gt; when the type implements it, otherwise
    /// object.Equals.
    /// </summary>
    private static readonly IEqualityComparer<TComparedType> _equalityComparer = EqualityComparer<TComparedType>.Default;

    public GenericTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type equality: a subclass or interface-typed runtime value does not match, so
        // those pairs stay with the other comparers.
        return type1 == _typeOfTComparedType && type2 == _typeOfTComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side records no difference here, so null versus non-null is never
        // reported by this comparer.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        TComparedType outerItem = default;
        TComparedType otherItem;
        switch (parms.Object1)
        {
            // Both objects must be TComparedType; any other combination returns without a
            // difference.
            case TComparedType _ when parms.Object2 is TComparedType _:
            {
                outerItem = (TComparedType)parms.Object1;
                otherItem = (TComparedType)parms.Object2;
                break;
            }
            default:
                return;
        }

        var isEqual = _equalityComparer.Equals(outerItem, otherItem);
        if (isEqual)
        {
            return;
        }

        AddDifference(parms);
    }
}
