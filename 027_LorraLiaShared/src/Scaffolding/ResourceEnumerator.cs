/*
 * Walks an object's properties through TargetPropertyInfoServiceTransient and keeps those whose
 * current value is a TPropertyType. Each match is wrapped in a struct that records the value, its
 * owner, the property, its path and a setter callback. Results can be limited to one exact path
 * and are ordered by each property's ResourceAttribute Order. Callers can then read each resource
 * and write a replacement back into its owner through Replacer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LorraLia.Shared.Scaffolding.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Scaffolding;

public static class ResourceEnumerator<TPropertyType>
{
    public static IEnumerable<EnumeratedPropertyInfo<TPropertyType>> EnumerateProperties(object targetObject)
    {
        // A null path means no path filter is applied.
        return EnumerateProperties(targetObject, null);
    }

    public static IEnumerable<EnumeratedPropertyInfo<TPropertyType>> EnumerateProperties(
        object targetObject,
        string propertyPath)
    {
        // Because this is an iterator, this check and all later work run lazily on the first
        // MoveNext. A null target then yields an empty sequence.
        if (targetObject == null)
        {
            yield break;
        }

        // Each getter is read here for the type test and again in TranslateResult, and a null
        // value fails the is test and is skipped. Properties without ResourceAttribute sort as
        // int.MaxValue. OrderBy is stable, so Orders 2, none, 1 come out as 1, 2, then none, and
        // ties keep their enumeration order.
        foreach (var enumeratedPropertyInfo in TargetPropertyInfoServiceTransient
                     .EnumerateProperties(targetObject, typeof(TPropertyType))
                     .Where(x => x.Property.GetValue(x.TargetObject) is TPropertyType)
                     .EnsureNotNull(x => x)
                     .Where(x => propertyPath == null || x.CurrentPath == propertyPath)
                     .Select(x => TranslateResult(x.Property, x.TargetObject, x.CurrentPath))
                     .OrderBy(
                         x => x.Property.GetCustomAttribute<ResourceAttribute>()?.Order ?? int.MaxValue))
        {
            yield return enumeratedPropertyInfo;
        }
    }

    private static EnumeratedPropertyInfo<TPropertyType> TranslateResult(
        PropertyInfo property,
        object target,
        string currentPath)
    {
        // Replacer writes into the owning object through reflection. It does not change Resource
        // in this already-built struct, so a caller holding the struct still sees the old value.
        var result = new EnumeratedPropertyInfo<TPropertyType>
        {
            Property = property,
            ResourceOwner = target,
            Resource = (TPropertyType)property.GetValue(target),
            PropertyPath = currentPath,
            Replacer = value => { property.SetValue(target, value); }
        };
        return result;
    }

    /// <summary>
    /// Equality and hashing use Resource, ResourceOwner, Property and PropertyPath but not
    /// Replacer. Two enumerations of the same property therefore compare equal even though each has
    /// its own delegate.
    /// </summary>
    public readonly struct EnumeratedPropertyInfo<TPropertyInfo> : IEquatable<EnumeratedPropertyInfo<TPropertyInfo>>
    {
        public required TPropertyInfo Resource { get; init; }

        public required object ResourceOwner { get; init; }

        public required PropertyInfo Property { get; init; }

        public required string PropertyPath { get; init; }

        public required Action<TPropertyInfo> Replacer { get; init; }

        public override string ToString()
        {
            // Names the outer TPropertyType, not this struct's own type argument.
            return $"Enumerated {typeof(TPropertyType)} property, {nameof(Property)}: {Property}, {nameof(PropertyPath)}: {PropertyPath}, {nameof(ResourceOwner)}: {ResourceOwner}, {nameof(Resource)}: {Resource}";
        }

        public static bool operator !=(
            LorraLia.Shared.Scaffolding.ResourceEnumerator<TPropertyType>.EnumeratedPropertyInfo<TPropertyInfo> left,
            LorraLia.Shared.Scaffolding.ResourceEnumerator<TPropertyType>.EnumeratedPropertyInfo<TPropertyInfo> right)
        {
            return !(left == right);
        }

        public static bool operator ==(
            LorraLia.Shared.Scaffolding.ResourceEnumerator<TPropertyType>.EnumeratedPropertyInfo<TPropertyInfo> left,
            LorraLia.Shared.Scaffolding.ResourceEnumerator<TPropertyType>.EnumeratedPropertyInfo<TPropertyInfo> right)
        {
            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = EqualityComparer<TPropertyInfo>.Default.GetHashCode(Resource);
                hashCode = hashCode * 397 ^ (ResourceOwner != null ? ResourceOwner.GetHashCode() : 0);
                hashCode = hashCode * 397 ^ (Property != null ? Property.GetHashCode() : 0);
                hashCode = hashCode * 397 ^ (PropertyPath != null ? PropertyPath.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            return obj is EnumeratedPropertyInfo<TPropertyInfo> && Equals(
                (EnumeratedPropertyInfo<TPropertyInfo>)obj);
        }

        public bool Equals(EnumeratedPropertyInfo<TPropertyInfo> other)
        {
            // ResourceOwner and Property use their own Equals through the static object.Equals,
            // and PropertyPath uses ordinal string comparison.
            return EqualityComparer<TPropertyInfo>.Default.Equals(Resource, other.Resource) &&
                   Equals(ResourceOwner, other.ResourceOwner) && Equals(Property, other.Property) &&
                   PropertyPath == other.PropertyPath;
        }
    }
}
