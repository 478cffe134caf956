/*
 * Plugs into the CompareNetObjects pipeline to compare two values of exactly type T with the
 * default equality comparer of T, and records a difference when they are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type TargetType = typeof(T);
        private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

        public ExactTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Both runtime types must be exactly T, so a subtype, or a pair where only one side is
            // T, is not handled by this comparer.
            return type1 == TargetType && type2 == TargetType;
        }

        public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
        {
            // If either object is null, nothing is recorded here, so a null-versus-value pair adds
            // no difference from this comparer.
            if (parms.Object1 != null && parms.Object2 != null)
            {
                if (!(parms.Object1 is T value1) || !(parms.Object2 is T value2))
                {
                    return;
                }

                // EqualityComparer<T>.Default uses IEquatable<T> when T implements it, and
                // Object.Equals otherwise.
                if (ValueComparer.Equals(value1, value2))
                {
                    return;
                }

                AddDifference(parms);
            }
        }
    }
}
