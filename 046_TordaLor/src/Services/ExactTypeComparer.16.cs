/*
 * Plugs into CompareNetObjects as a type comparer for values whose two runtime types are both
 * exactly T, and judges them by T's default equality rather than by walking their members. When
 * both sides are non-null T instances that are unequal, it records one difference for the whole
 * value.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type ComparedType = typeof(T);
        private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

        public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact type equality, so a subclass of T or a mix of T and another type falls to
            // other comparers.
            return type1 == ComparedType && type2 == ComparedType;
        }

        public override void CompareType(CompareParms parms)
        {
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            if (parms.Object1 is not T first || parms.Object2 is not T second)
            {
                return;
            }

            // EqualityComparer<T>.Default uses IEquatable<T> when T implements it, else
            // Object.Equals.
            if (ValueComparer.Equals(first, second))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
