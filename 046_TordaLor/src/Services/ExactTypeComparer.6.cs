/*
 * Plugs into the CompareNetObjects comparison pipeline as a comparer for one exact type T, and
 * judges equality with T's default equality comparer instead of comparing members. IsTypeMatch
 * claims a pair of types, then CompareType records a difference only when both values are non-null
 * T instances that compare unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    {
        public ExactTypeComparer(RootComparer rootComparer)
            : base(rootComparer)
        {
        }

        private static readonly Type keyType = typeof(T);
        private static readonly IEqualityComparer<T> equalityComparer = EqualityComparer<T>.Default;

        /// <summary>
        /// This uses exact type equality, so subclasses of T are not matched by this comparer.
        /// </summary>
        public override bool IsTypeMatch(Type type1, Type type2)
        {
            return type1 == keyType && type2 == keyType;
        }
        
        public override void CompareType(CompareParms parms)
        {
            // When either side is null, this returns without recording any difference.
            if (parms.Object1 is null || parms.Object2 is null)
            {
                return;
            }

            T t1;
            var obj1 = parms.Object1;
            if (obj1 is T x)
            {
                t1 = x;
            }
            else
            {
                return;
            }
            
            var obj2 = parms.Object2;
            if (obj2 is not T t2)
            {
                return;
            }

            if (equalityComparer.Equals(t1, t2))
            {
                return;
            }
            
            AddDifference(parms);
        }
    }
}
