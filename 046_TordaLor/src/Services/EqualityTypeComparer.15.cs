/*
 * Plugs a custom type comparer into the CompareNetObjects comparison pipeline for one closed type
 * T. The root comparer calls IsTypeMatch to pick this comparer, then CompareType, which records a
 * difference only when both values are T and EqualityComparer<T>.Default reports them unequal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type workMaterialsList = typeof(T);
        private static readonly IEqualityComparer<T> onSelectionChanged = EqualityComparer<T>.Default;
     
        public EqualityTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
        {   
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact type equality on both sides, so a subclass or interface type of T is not
            // matched here.
            return (type1 == workMaterialsList) && (type2 == workMaterialsList);
        }

        public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
        {
            // If either side is null, this comparer records nothing and returns.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            if (parms.Object1 is not T expectedList)
            {
                return;
            }

            if (parms.Object2 is not T actualList)
            {
                return;
            }
            
            if (onSelectionChanged.Equals(expectedList, actualList))
            {
                return;
            }

            // Reached only when both values are T and the default equality check fails.
            base.AddDifference(parms);
        }
    }
}
