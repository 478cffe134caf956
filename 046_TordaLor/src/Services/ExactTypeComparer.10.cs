/*
 * Compares two values of exactly TEntity inside the CompareNetObjects pipeline by the type's
 * default equality, instead of walking their members. IsTypeMatch claims a pair only when both
 * runtime types equal TEntity, so subclasses are not matched. CompareType then records a single
 * difference when the two values are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<TEntity> : BaseTypeComparer
    {
        private static readonly Type EntityType = typeof(TEntity);
        private static readonly IEqualityComparer<TEntity> EntityEqualityComparer = EqualityComparer<TEntity>.Default;
        public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            return (type1 == EntityType) && (type2 == EntityType);
        }

        public override void CompareType(CompareParms parms)
        {
            // A null on either side returns here without recording any difference.
            if (parms.Object1 is null || parms.Object2 is null)
            {
                return;
            }
            
            TEntity object1, object2;
            if (parms.Object1 is not TEntity typedObj1)
            {
                return;
            }
            object1 = typedObj1;

            if (parms.Object2 is not TEntity typedObj2)
            {
                return;
            }
            object2 = typedObj2;
            
            if (EntityEqualityComparer.Equals(object1, object2))
            {
                return;
            }
            
            AddDifference(parms);
        }
    }
}
