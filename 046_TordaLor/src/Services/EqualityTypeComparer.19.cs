/*
 * Plugs into CompareNetObjects to decide equality of values of type T with
 * EqualityComparer<T>.Default instead of walking their members, and records a difference when the
 * two values are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;


#nullable disable
namespace TordaLor.Services;

internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
{
  private static readonly Type ComparedType = typeof (T);
  private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

  public EqualityTypeComparer(RootComparer rootComparer)
    : base(rootComparer)
  {
  }

  public override bool IsTypeMatch(Type type1, Type type2)
  {
    // Both runtime types must be exactly T; a subclass of T or a mix of types is left to the other
    // comparers.
    return type1 == ComparedType && type2 == ComparedType;
  }

  public override void CompareType(CompareParms parms)
  {
    // If either side is null, or either value is not a T, no difference is recorded here.
    if (parms.Object1 == null || parms.Object2 == null)
      return;
    if (!(parms.Object1 is T first) || !(parms.Object2 is T second))
      return;
    if (Comparer.Equals(first, second))
      return;
    this.AddDifference(parms);
  }
}
