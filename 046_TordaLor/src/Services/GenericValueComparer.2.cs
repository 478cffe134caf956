/*
 * Plugs into CompareNetObjects as a type comparer for values of exactly type T. It compares them
 * with EqualityComparer<T>.Default and records one difference when they are unequal.
 */
using System;
using System.Collections.Generic;

namespace TordaLor.Services
{
    internal sealed class GenericValueComparer<T> :  KellermanSoftware.CompareNetObjects.TypeComparers.BaseTypeComparer
    {
        private static readonly Type ComparedType = typeof(T);
        private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

        public GenericValueComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer)
            : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Both runtime types must equal T exactly, so a type derived from T does not match.
            return type1 == ComparedType && type2 == ComparedType;
        }

        public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
        {
            // When either side is null, or either is not a T, the method returns without adding a
            // difference, so a null paired with a value is not reported here.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            T first = default;
            var object1 = parms.Object1;
            switch (object1)
            {
                case T item1:
                    first = item1;
                    break;
                default:
                    return;
            }

            T second;
            var object2 = parms.Object2;
            switch (object2)
            {
                case null:
                    return;
                case T item2:
                    second = item2;
                    break;
                default:
                    return;
            }

            if (ValueComparer.Equals(first, second))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
