/*
 * Plugs into the CompareNetObjects comparison as a type comparer that takes only pairs whose
 * runtime types are both exactly TType. It judges them with the default equality comparer for
 * TType instead of walking their members. Unequal values are reported through AddDifference, while
 * a pair with a null side adds no difference here.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class EqualityTypeComparer<TType> : BaseTypeComparer
    {
        private static readonly Type TypeCache = typeof(TType);
        private static readonly IEqualityComparer<TType> EqualityComparer = System.Collections.Generic.EqualityComparer<TType>.Default;

        public EqualityTypeComparer([NotNull] KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact type equality, so subclasses of TType are not matched.
            var base1 = type1 == TypeCache;
            return base1 && type2 == TypeCache;
        }

        public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
        {
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            if (parms.Object1 is not TType typedValue1 || parms.Object2 is not TType typedValue2)
            {
                return;
            }

            if (EqualityComparer.Equals(typedValue1, typedValue2))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
