/*
 * Plugs an equality rule for type T into the CompareNetObjects pipeline. The root comparer asks
 * IsTypeMatch whether this comparer handles a pair of types, then calls CompareType, which records
 * a difference only when both objects are non-null T values that EqualityComparer<T>.Default
 * reports as unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class GenericTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type ComparedType = typeof(T);
        private static readonly IEqualityComparer<T> DefaultComparer = EqualityComparer<T>.Default;

        public GenericTypeComparer(RootComparer rootComparer)
            : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact type match: a subclass of T or an interface type is not claimed by this
            // comparer.
            return type1 == ComparedType && type2 == ComparedType;
        }

        public override void CompareType(CompareParms parms)
        {
            // A null on either side produces no difference from this comparer.
            if (parms.Object1 == null || parms.Object2 == null)
                return;
            if (!(parms.Object1 is T first))
                return;
            if (!(parms.Object2 is T second))
                return;
            if (DefaultComparer.Equals(first, second))
                return;
            AddDifference(parms);
        }
    }
}
