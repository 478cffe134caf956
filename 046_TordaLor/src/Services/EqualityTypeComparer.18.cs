/*
 * Plugs into CompareNetObjects as a type comparer that judges two values of exactly type T with
 * EqualityComparer<T>.Default, adding one difference when they are unequal instead of comparing
 * their members. The root comparer calls IsTypeMatch first and calls CompareType only for a match.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type ComparedType = typeof(T);
        /// <summary>
        /// Default uses IEquatable&lt;T&gt; when T implements it and Object.Equals otherwise; being
        /// static, each closed T has its own instance.
        /// </summary>
        private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

        public EqualityTypeComparer(RootComparer rootComparer)
          : base(rootComparer)
        {
        }


        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact type equality, so a subclass of T does not match.
            return type1 == EqualityTypeComparer<T>.ComparedType && type2 == EqualityTypeComparer<T>.ComparedType;
        }

        public override void CompareType(CompareParms parms)
        {
            T a;
            // A null on either side ends the comparison here with no difference added.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            T b;
            if (!(parms.Object1 is T))
            {
                return;
            }

            a = (T)parms.Object1;
            if (!(parms.Object2 is T))
            {
                return;
            }

            b = (T)parms.Object2;
            if (EqualityTypeComparer<T>.Comparer.Equals(a, b))
            {
                return;
            }

            this.AddDifference(parms);
        }
    }
}
