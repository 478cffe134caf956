/*
 * Carries a username, client version and content string as a mutable value object that compares
 * field by field with ordinal string equality; two nulls count as equal, and == and != follow
 * Equals. GetHashCode chains the three fields with the multiplier 17. It uses the framework string
 * hash for Username and Content and a character-mixing hash for ClientVersion, so equal objects
 * hash alike. Clone makes a shallow copy.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class ContentRequest : IEquatable<ContentRequest>
{
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }

    public override string ToString()
    {
        return $@"Username={Username}, ClientVersion={ClientVersion}, Content={Content}";
    }

    public static bool operator !=(ContentRequest left, ContentRequest right)
    {
        return !object.Equals((object) left, (object) right);
    }

    public static bool operator ==(ContentRequest left, ContentRequest right)
    {
        return object.Equals((object) left, (object) right);
    }

    public override int GetHashCode()
    {
        var num1 = 47 * 17 + (object.ReferenceEquals((object) this.Username, (object) null) ? 0 : this.Username.GetHashCode());
        // A null ClientVersion hashes like an empty one and contributes 0.
        var clientVersion = this.ClientVersion ?? string.Empty;
        int num2;
        if (clientVersion.Length == 0)
        {
            num2 = 0;
        }
        else
        {
            var ch = clientVersion[0];
            var length = clientVersion.Length;
            if (length <= 1)
            {
                num2 = (int)ch;
            }
            else
            {
                var num3 = (int)ch;
                // Worked example for "1.0": the start is '1' = 49. Index 1 adds ('.' 46 << 1) ^
                // '.' 46 = 92 ^ 46 = 114. Index 2 adds ('0' 48 << 2) ^ '1' 49 = 192 ^ 49 = 241.
                // The total is 404.
                for (var index = 1; index < length; ++index)
                    num3 += ((int)clientVersion[index] << index % ((int)byte.MaxValue / 4)) ^ clientVersion[length - index - 1];
                num2 = num3;
            }
        }
        // The result is ((799 + h(Username)) * 17 + h(ClientVersion)) * 17 + h(Content). Null
        // Username or Content contributes 0.
        var num4 = (num1 * 17 + num2) * 17 + (object.ReferenceEquals((object) this.Content, (object) null) ? 0 : this.Content.GetHashCode());
        return num4;
    }

    public override bool Equals(object other)
    {
        return this.Equals(other as ContentRequest);
    }

    public bool Equals(ContentRequest other)
    {
        // All three fields must match; each is checked by reference first, then by ordinal string
        // equality.
        return other != null && (object.ReferenceEquals((object) this, (object) other) || (object.ReferenceEquals((object) this.Username, (object) other.Username) || string.Equals(this.Username, other.Username)) && (object.ReferenceEquals((object) this.ClientVersion, (object) other.ClientVersion) || string.Equals(this.ClientVersion, other.ClientVersion)) && (object.ReferenceEquals((object) this.Content, (object) other.Content) || string.Equals(this.Content, other.Content)));
    }

    public ContentRequest Clone()
    {
        return ((ContentRequest) this.MemberwiseClone()) ?? throw new InvalidOperationException("Failure to clone the object");
    }
}
