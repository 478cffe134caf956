/*
 * Wraps a single string Id so identifiers compare and hash by that value instead of by reference.
 * ToString prints the Id and CloneEntityIdentifier copies it into a new instance.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class EntityIdentifier : IEquatable <EntityIdentifier>
{
    public string Id { get; set; }

    public override string ToString()
    {
        return $"[EntityIdentifier Id={Id}]";
    }

    public static bool operator !=(EntityIdentifier left, EntityIdentifier right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(EntityIdentifier left, EntityIdentifier right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // The hash is just the Id's hash, or 0 when Id is null, matching Equals, which also
            // uses Id alone.
            return ((Id != null ? Id.GetHashCode() : 0));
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

        return Equals((EntityIdentifier) obj);
    }

    public bool Equals(EntityIdentifier other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Two identifiers with a null Id are equal; the comparison is ordinal and case-sensitive.
        return string.Equals(Id, other.Id);
    }

    public EntityIdentifier CloneEntityIdentifier()
    {
        return new EntityIdentifier
        {
            Id = Id
        };
    }
}
