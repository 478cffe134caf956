/*
 * Registers with CompareNetObjects as a type comparer for exactly T. It compares two values whole
 * with EqualityComparer<T>.Default rather than member by member.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ValueTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type ComparedType;
        private static readonly IEqualityComparer<T> Comparer;

        static ValueTypeComparer()
        {
            ComparedType = typeof(T);
            Comparer = EqualityComparer<T>.Default;
        }

        public ValueTypeComparer(RootComparer ctx)
            : base(ctx)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Both sides must be exactly T; derived types are left to other comparers.
            return type1 == ComparedType && type2 == ComparedType;
        }

        public override void CompareType(CompareParms es)
        {
            // A null on either side, or a value that is not T, returns without recording any
            // difference.
            if (es.Object1 == null || es.Object2 == null)
            {
                return;
            }

            if (es.Object1 is not T o1 || es.Object2 is not T o2)
            {
                return;
            }

            if (Comparer.Equals(o1, o2))
            {
                return;
            }

            // Only unequal T values reach this call, which records a difference for this member.
            AddDifference(es);
        }
    }
}
