/*
 * Plugs into CompareNetObjects so that values whose runtime types are both exactly T are compared
 * with EqualityComparer<T>.Default. A difference is recorded only when that comparer reports
 * inequality.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

/// <summary>
/// Comparer for values of type T that delegates to the default equality comparer for T.
/// </summary>
internal sealed class TypedValueComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public TypedValueComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both types must equal T exactly, so derived types or mixed pairs fall to other
        // comparers.
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
        // When either side is null, this comparer records nothing and returns.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T object1 || parms.Object2 is not T object2)
        {
            return;
        }

        if (Comparer.Equals(object1, object2))
        {
            return;
        }

        AddDifference(parms);
    }
}
