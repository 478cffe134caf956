/*
 * Plugs into the CompareNetObjects comparison engine to compare values whose runtime types are
 * exactly T using T's default equality. IsTypeMatch claims a pair of types for this comparer, and
 * CompareType then records a difference only when both values are non-null T instances that are
 * not equal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type type = typeof(T);
        private static readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;

        public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact type equality, so a subclass of T or a pair with one side of another type is
            // not claimed here.
            return type1 == type && type2 == type;
        }

        public override void CompareType(CompareParms parms)
        {
            T value1;
            T value2;
            // If either side is null, no difference is recorded here.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            if (parms.Object1 is T obj)
            {
                value1 = obj;
            }
            else
            {
                return;
            }

            if (parms.Object2 is T obj2)
            {
                value2 = obj2;
            }
            else
            {
                return;
            }

            if (comparer.Equals(value1, value2))
            {
                return;
            }

            base.AddDifference(parms);
        }
    }
}
