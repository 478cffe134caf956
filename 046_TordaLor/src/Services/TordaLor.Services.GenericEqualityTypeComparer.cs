/*
 * Lets CompareNetObjects compare values whose two types are exactly T with
 * EqualityComparer<T>.Default instead of member by member, adding one difference only when that
 * comparer reports the pair unequal.
 */
namespace TordaLor.Services;

using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

internal sealed class GenericEqualityTypeComparer<T>(RootComparer rootComparer) : BaseTypeComparer(rootComparer)
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T?> typedComparer = EqualityComparer<T>.Default;

    /// <summary>
    /// Both types must equal T exactly, so subclasses of T are not matched.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == TargetType
            && type2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A pair with a null on either side returns without adding a difference.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }
            
        if (parms.Object1 is not T obj1 || parms.Object2 is not T obj2)
        {
            return;
        }

        if (typedComparer.Equals(obj1, obj2))
        {
            return;
        }

        AddDifference(parms);
    }
}
