/*
 * Lets CompareNetObjects judge values of type T with T's default equality instead of member by
 * member. The library calls IsTypeMatch first and CompareType only for matching pairs, and a
 * difference is recorded only when both values are non-null T instances that the default comparer
 * reports unequal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class EquatableTypeComparer<T> : BaseTypeComparer
    {
        /// <summary>
        /// EqualityComparer&lt;T&gt;.Default uses T's IEquatable&lt;T&gt;.Equals when T implements
        /// it, otherwise object.Equals.
        /// </summary>
        private static readonly IEqualityComparer<T> EqualityComparer = System.Collections.Generic.EqualityComparer<T>.Default;
        private static readonly Type TargetType = typeof(T);
        
        public EquatableTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        /// <summary>
        /// Only an exact match counts, so a subclass of T on either side is not claimed by this
        /// comparer.
        /// </summary>
        public override bool IsTypeMatch(Type type1, Type type2)
        {
            return type1 == TargetType && type2 == TargetType;
        }

        public override void CompareType(CompareParms parms)
        {
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            if (parms.Object1 is not T obj1)
            {
                return;
            }

            if (parms.Object2 is not T obj2)
            {
                return;
            }

            if (EqualityComparer.Equals(obj1, obj2))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
