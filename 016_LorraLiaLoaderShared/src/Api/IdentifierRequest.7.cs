/*
 * Wraps a single Id string so requests compare and hash by that value. Equals uses ordinal string
 * equality and treats null as equal to null, and == and != route through it. The hash is 799 plus
 * the Id's hash, or just 799 when Id is null. Clone returns a shallow copy.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class IdentifierRequest : IEquatable<IdentifierRequest>
{
    public string Id { get; set; }

    public override string ToString()
    {
        return $@"Id={Id}";
    }

    public static bool operator !=(IdentifierRequest left, IdentifierRequest right)
    {
        return !object.Equals((object) left, (object) right);
    }

    public static bool operator ==(IdentifierRequest left, IdentifierRequest right)
    {
        return object.Equals((object) left, (object) right);
    }

    public override int GetHashCode()
    {
        return 47 * 17 + (object.ReferenceEquals((object) this.Id, (object) null) ? 0 : this.Id.GetHashCode());
    }

    public override bool Equals(object other)
    {
        return this.Equals(other as IdentifierRequest);
    }

    public bool Equals(IdentifierRequest other)
    {
        return other != null && (object.ReferenceEquals((object) this, (object) other) || object.ReferenceEquals((object) this.Id, (object) other.Id) || string.Equals(this.Id, other.Id));
    }

    public IdentifierRequest Clone()
    {
        return ((IdentifierRequest) this.MemberwiseClone()) ?? throw new InvalidOperationException("Failure to clone the object");
    }
}
