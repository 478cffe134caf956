/*
 * Adds a type comparer to the CompareNetObjects comparison chain that treats values of exactly
 * type T as atomic. It compares them with EqualityComparer<T>.Default instead of member by member.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;
namespace TordaLor.Services;

internal sealed class TypeSpecificComparer<T> : BaseTypeComparer
{
    private static readonly IEqualityComparer<T> ValueComparer = System.Collections.Generic.EqualityComparer<T>.Default;
    private static readonly Type ComparedType = typeof(T);

    public TypeSpecificComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    /// <summary>
    /// Matches only when both runtime types are exactly T; derived types and pairs of mixed types
    /// are not claimed.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        Type type = type1;
        var isFirstMatch = (type == ComparedType ? 0 : 1) == 0;
        Type otherType = type2;
        return (isFirstMatch ? 1 : 0) != 0 && otherType == ComparedType;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        T obj = default;
        object object1 = parms.Object1;
        // If either object is null, or either one is not a T, nothing is recorded here. Otherwise
        // the pair adds one difference when T's equality says the two values differ.
        if (!((object1 != null ? 1 : 0) == 0 || (parms.Object2 == null ? 0 : 1) == 0))
        {
            if (!((object1 is T ? 0 : 1) == 0))
            {
                return;
            }

            obj = (T)object1;
            object object2 = parms.Object2;
            if (!(object2 is T))
            {
                return;
            }

            T obj2 = (T)object2;
            if ((ValueComparer.Equals(obj, obj2) ? 0 : 1) != 0)
            {
                this.AddDifference(parms);
            }
        }
    }
}
