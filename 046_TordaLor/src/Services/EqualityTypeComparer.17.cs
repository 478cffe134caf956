/*
 * Plugs a per-type rule into the CompareNetObjects engine: it claims a pair of types only when
 * both are exactly T, and records a difference when EqualityComparer<T>.Default reports the two
 * values unequal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    /// <summary>
    /// Compares values of <typeparamref name="T"/> using the default equality comparer.
    /// </summary>
    internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type TypeOfVector2 = typeof(T);
        private static readonly IEqualityComparer<T> VectorComparer = EqualityComparer<T>.Default;

        public EqualityTypeComparer(RootComparer rootComparer)
            : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            return type1 == TypeOfVector2 && type2 == TypeOfVector2;
        }

        public override void CompareType(CompareParms parms)
        {
            // A null on either side ends the check here, so this comparer records no difference
            // for it.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            // A value that is not a T also ends the check quietly, without adding a difference.
            if (!(parms.Object1 is T ParmsObject1)) {
                return;
            };
            if (!(parms.Object2 is T ParmsObject2)) {
                return;
            };
            
            if (!VectorComparer.Equals(ParmsObject1, ParmsObject2))
            {
                this.AddDifference(parms);
            }
        }
    }
}
