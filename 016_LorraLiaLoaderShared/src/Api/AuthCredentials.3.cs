/*
 * Holds a username and password hash as a mutable value object that compares by content rather
 * than by reference: Equals, == and != all compare both strings with ordinal equality, and two
 * null fields count as equal. GetHashCode mixes the framework hash of Username with a
 * character-mixing hash of PasswordHash, so equal objects always get the same hash. Clone returns
 * a shallow copy.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class AuthCredentials : IEquatable<AuthCredentials>
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public override string ToString()
    {
        return $@"Username={Username}, PasswordHash={PasswordHash}";
    }

    public static bool operator !=(AuthCredentials left, AuthCredentials right)
    {
        return !object.Equals((object) left, (object) right);
    }

    public static bool operator ==(AuthCredentials left, AuthCredentials right)
    {
        return object.Equals((object) left, (object) right);
    }

    public override int GetHashCode()
    {
        // Seed is 47 * 17 = 799 plus Username's hash, or 0 when it is null; the total is
        // multiplied by 17 again before the password term is added.
        var num = 47 * 17 + (object.ReferenceEquals((object) this.Username, (object) null) ? 0 : this.Username.GetHashCode());
        // Null is treated as empty, so both contribute 0.
        var passwordHash = this.PasswordHash ?? string.Empty;
        int num2;
        if (passwordHash.Length == 0)
        {
            num2 = 0;
        }
        else
        {
            var ch = passwordHash[0];
            var length = passwordHash.Length;
            if (length <= 1)
            {
                num2 = (int)ch;
            }
            else
            {
                var num3 = (int)ch;
                // Each character after the first is shifted left by index % 63, XORed with its
                // mirror character from the end, and added. For "ab" that is 97 + ((98 << 1) ^ 97)
                // = 97 + 165 = 262. Sums wrap on overflow in the default unchecked context.
                for (var index = 1; index < length; ++index)
                    num3 += ((int)passwordHash[index] << index % ((int)byte.MaxValue / 4)) ^ passwordHash[length - index - 1];
                num2 = num3;
            }
        }
        return num * 17 + num2;
    }

    public override bool Equals(object other)
    {
        return this.Equals(other as AuthCredentials);
    }

    public bool Equals(AuthCredentials other)
    {
        // other != null goes through the overloaded operator into object.Equals, which returns
        // false for a null operand before calling back here, so this does not recurse.
        return other != null && (object.ReferenceEquals((object) this, (object) other) || (object.ReferenceEquals((object) this.Username, (object) other.Username) || string.Equals(this.Username, other.Username)) && (object.ReferenceEquals((object) this.PasswordHash, (object) other.PasswordHash) || string.Equals(this.PasswordHash, other.PasswordHash)));
    }

    public AuthCredentials Clone()
    {
        // MemberwiseClone copies field values, so the clone shares the same string instances;
        // strings are immutable, so setting a property on one copy leaves the other unchanged.
        return ((AuthCredentials) this.MemberwiseClone()) ?? throw new InvalidOperationException("Failure to clone the object");
    }
}
