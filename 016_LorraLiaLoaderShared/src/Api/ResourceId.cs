/*
 * Wraps a single string identifier whose equality and hash ignore letter case under ordinal rules,
 * so "Abc" and "ABC" name the same resource, for instance as dictionary keys. ToString returns the
 * raw Id.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class ResourceId : IEquatable<ResourceId>
{
    public string Id { get; set; }

    public override string ToString()
    {
        return Id;
    }

    public static bool operator !=(ResourceId left, ResourceId right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(ResourceId left, ResourceId right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // A null Id hashes to 0. Two ResourceIds whose Id is null are equal, because
            // string.Equals treats two nulls as equal.
            return Id != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Id) : 0;
        }
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((ResourceId)obj);
    }

    public bool Equals(ResourceId other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
    }

    public ResourceId Clone()
    {
        // The copy shares the Id string, which is immutable.
        return (ResourceId)MemberwiseClone();
    }
}
