/*
 * Holds a username and password hash as a mutable value object with member-wise equality, a
 * matching hash, and a text dump that shows the hash only as "***".
 */
using System;
using System.Text;

namespace LorraLia.Loader.Shared.Api;

public sealed partial class Credentials : IEquatable<Credentials>
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("ExtendLicenseRequest").AppendLine().AppendLine("{");
        builder.Append('\t').Append("Username = ").Append(Username == null ? "null" : $"\"{Username}\"").AppendLine();
        builder.Append('\t').Append("PasswordHash = ").Append(PasswordHash == null ? "null" : "\"***\"").AppendLine();
        return builder.Append('}').ToString();
    }

    public static bool operator !=(Credentials left, Credentials right) => !Equals(left, right);
    public static bool operator ==(Credentials left, Credentials right) => Equals(left, right);

    public override int GetHashCode()
    {
        unchecked
        {
            // The seed is 149, and each field is folded in as hash*397 XOR fieldHash, with null
            // counting as 0. With both fields null this gives 149*397 = 59153, then 59153*397 =
            // 23483741. Changing a property after the object is stored as a hash key changes its
            // hash.
            var hash = 149;
            hash = (hash * 397) ^ (this.Username != null ? this.Username.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.PasswordHash != null ? this.PasswordHash.GetHashCode() : 0);
            return hash;
        }
    }

    public override bool Equals(object obj) => obj is Credentials other && Equals(other);

    public bool Equals(Credentials other)
    {
        if (ReferenceEquals(this, other)) return true;
        if (ReferenceEquals(null, other)) return false;
        return Username == other.Username && PasswordHash == other.PasswordHash;
    }
}
