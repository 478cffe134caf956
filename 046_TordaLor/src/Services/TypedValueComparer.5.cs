/*
 * Adds a comparer for exactly type T to a CompareNetObjects comparison. It records a difference
 * only when two non-null values of T are unequal under EqualityComparer<T>.Default.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class TypedValueComparer<T>(RootComparer root)
    : BaseTypeComparer(root)
{
    private static readonly Type staticRelatedType = typeof(T);
    private static readonly IEqualityComparer<T> defaultComparer = EqualityComparer<T>.Default;

    /// <summary>
    /// Both types must equal T exactly, so subclasses of T are not matched.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2) => type1 == staticRelatedType && type2 == staticRelatedType;

    public override void CompareType(CompareParms parms)
    {
        // Null on either side records nothing here. For example, with T as int, 3 against 4 adds a
        // difference, while 3 against 3 or null against 3 adds none.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        T typedObject1;
        if (parms.Object1 is T tstyped1)
        {
            typedObject1 = tstyped1;
        }
        else
        {
            return;
        }
            
        T typedObject2;
        if (parms.Object2 is T tstyped2)
        {
            typedObject2 = tstyped2;
        }
        else
        {
            return;
        }

        if (defaultComparer.Equals(typedObject1, typedObject2))
        {
            return;
        }

        AddDifference(parms);
    }
}
