/*
 * Wraps a single string Id with value equality, so two instances with the same Id are equal under
 * ==, under Equals and as hash keys.
 */
using System;
using System.Text;

namespace LorraLia.Loader.Shared.Api;

public sealed partial class IdentifierMessage : IEquatable<IdentifierMessage>
{
    public string Id { get; set; }
    
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("FetchAssemblyResponse").AppendLine().AppendLine("{");
        builder.Append('\t').Append("Id = ").Append(Id == null ? "null" : $"\"{Id}\"").AppendLine();
        return builder.Append('}').ToString();
    }

    /// <summary>
    /// Both operators go through object.Equals. It returns true for two nulls and false when
    /// exactly one is null, and otherwise calls the typed Equals below.
    /// </summary>
    public static bool operator !=(IdentifierMessage left, IdentifierMessage right) => !Equals(left, right);
    public static bool operator ==(IdentifierMessage left, IdentifierMessage right) => Equals(left, right);
    
    public override int GetHashCode()
    {
        unchecked
        {
            // With a null Id the result is 149*397 = 59153.
            var hash = 149;
            hash = (hash * 397) ^ (this.Id != null ? this.Id.GetHashCode() : 0);
            return hash;
        }
    }

    public override bool Equals(object obj) => obj is IdentifierMessage other && Equals(other);

    public bool Equals(IdentifierMessage other)
    {
        if (ReferenceEquals(this, other)) return true;
        if (ReferenceEquals(null, other)) return false;
        return Id == other.Id;
    }
}
