/*
 * Plugs into the CompareNetObjects comparison pipeline for values whose types are both exactly T,
 * so subclasses do not match, and reports a difference when T's default equality finds them
 * unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    {
        public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            return type1 == ComparedType && type2 == ComparedType;
        }

        public override void CompareType(CompareParms cparms)
        {
            // A null on either side adds no difference here.
            if (cparms.Object1 == null || cparms.Object2 == null)
            {
                return;
            }

            if (!(cparms.Object1 is T o1) || !(cparms.Object2 is T o2))
            {
                return;
            }

            // EqualityComparer<T>.Default uses IEquatable<T> when T implements it, otherwise
            // Object.Equals.
            if (ValueComparer.Equals(o1, o2))
            {
                return;
            }

            AddDifference(cparms);
        }

        private static readonly Type ComparedType = typeof(T);
        private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;
    }
}
