/*
 * Lets a CompareNetObjects comparison treat objects whose runtime types are both exactly TBase as
 * single values, judged by TBase's default equality comparer. A difference is recorded only when
 * both objects are non-null TBase values that compare unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
  internal sealed class ExactTypeComparer<TBase> : BaseTypeComparer
  {
    private static readonly Type TargetType = typeof(TBase);
    private static readonly IEqualityComparer<TBase> Comparer = EqualityComparer<TBase>.Default;

    public ExactTypeComparer(RootComparer rootComparer)
      : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
      // Both types must equal TBase exactly, so a subclass of TBase on either side does not match
      // this comparer.
      return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
      // If either side is null, the method returns without recording a difference.
      if (parms.Object1 is null || parms.Object2 is null)
      {
        return;
      }

      if (parms.Object1 is not TBase left)
      {
        return;
      }

      if (parms.Object2 is not TBase right)
      {
        return;
      }

      if (Comparer.Equals(left, right))
      {
        return;
      }

      AddDifference(parms);
    }
  }
}
