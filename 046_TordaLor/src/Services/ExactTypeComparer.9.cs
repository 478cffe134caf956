/*
 * A CompareNetObjects type comparer for pairs whose runtime types are both exactly T. It judges
 * them only with EqualityComparer<T>.Default and records a difference on the comparison parameters
 * when that comparer reports them unequal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type keyValuePairType = typeof(T);
    private static readonly IEqualityComparer<T> equalityComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    /// <summary>
    /// The match is exact equality, so subclasses or implementations of T are not picked up by this
    /// comparer.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2) => type1 == keyValuePairType && type2 == keyValuePairType;

    public override void CompareType(CompareParms parms)
    {
        // A null on either side ends the comparison here without adding a difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }
        
        T kvpObj1;
        var obj1 = parms.Object1;
        if (obj1 is T kvp1)
        {
            kvpObj1 = kvp1;
        }
        else
        {
            return;
        }

        T kvpObj2;
        var obj2 = parms.Object2;
        if (obj2 is T kvp2)
        {
            kvpObj2 = kvp2;
        }
        else
        {
            return;
        }

        if (equalityComparer.Equals(kvpObj1, kvpObj2))
        {
            return;
        }
        AddDifference(parms);
    }
}
