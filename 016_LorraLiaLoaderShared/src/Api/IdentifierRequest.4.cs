/*
 * Wraps a single Id string, with equality, hashing and ToString all based on that Id. Unlike the
 * sibling request types, == and != here compare by Id through the static object.Equals, which
 * routes to the Equals override.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class IdentifierRequest : IEquatable<IdentifierRequest>
{
    public string Id { get; set; }

    #region Boilerplate

    public override string ToString()
    {
        return $"{nameof(IdentifierRequest)}(" +
               $"{nameof(Id)}={Id}" +
               $")";
    }
        
    public static bool operator !=( IdentifierRequest left, IdentifierRequest right)
    {
        // Compares by Id, so two requests with the same Id are not != even when they are
        // different instances.
        return !Equals(left, right);
    }

    public static bool operator ==(IdentifierRequest left, IdentifierRequest right)
    {
        // object.Equals returns true for two nulls and false when only one is null, and only then
        // calls the override.
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 37;
            // With a null Id the hash is 37 * 23 + 0 = 851.
            hashCode = hashCode * 23 + (Id?.GetHashCode() ?? 0);
            return hashCode;
        }

    }

    public override bool Equals(object obj)
    {
        return Equals(obj as IdentifierRequest);
    }

    public bool Equals(IdentifierRequest other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (ReferenceEquals(null, other))
        {
            return false;
        }
            
        return string.Equals(Id, other.Id);
    }
        
    public IdentifierRequest Clone(){return (IdentifierRequest)MemberwiseClone();}
        
#endregion
}
