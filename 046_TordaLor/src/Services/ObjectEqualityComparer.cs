/*
 * Lets CompareNetObjects treat values of type T as single values, compared with T's default
 * equality instead of member by member. If both values are non-null instances of T and
 * EqualityComparer<T>.Default finds them unequal, the pair is recorded as one difference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DynamicData;
using DynamicData.Binding;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using ReactiveUI;

namespace TordaLor.Services
{
    internal sealed class ObjectEqualityComparer<T> : BaseTypeComparer
    {
        private static readonly Type TType = typeof(T);
        private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

        public ObjectEqualityComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        /// <summary>
        /// The match is exact on both sides, so subtypes of T and pairs mixing T with another type
        /// fall through to other comparers.
        /// </summary>
        public override bool IsTypeMatch(Type type1, Type type2)
        {
            return type1 == TType && type2 == TType;
        }

        public override void CompareType(CompareParms parms)
        {
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            if (!(parms.Object1 is T v1) || !(parms.Object2 is T v2))
            {
                return;
            }

            if (Comparer.Equals(v1, v2))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
