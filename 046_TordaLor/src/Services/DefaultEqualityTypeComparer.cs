/*
 * Plugs into the CompareNetObjects comparer pipeline for one exact type T and judges two values of
 * it with the default equality comparer, recording one difference when they are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class DefaultEqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T?> ValueComparer = EqualityComparer<T?>.Default;

    public DefaultEqualityTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    /// <summary>
    /// Claims a pair only when both types are exactly T, so subclasses of T and mixed pairs are
    /// left to other comparers.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // If either object is not a T (for example null), nothing is recorded.
        if (parms.Object1 is not T first || parms.Object2 is not T second)
            return;
        if (ValueComparer.Equals(first, second))
            return;
        base.AddDifference(parms);
    }
}
