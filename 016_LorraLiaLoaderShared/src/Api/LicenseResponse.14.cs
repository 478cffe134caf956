/*
 * Bundles a server Version, a license string, a token and a name-to-key string dictionary as a
 * mutable value object compared by content. Equals uses Version value equality, ordinal string
 * equality and the DictEquals extension for the dictionary. GetHashCode folds ServerVersion,
 * License, the dictionary and Token, in that order, with the multiplier 17. Clone is shallow, so a
 * clone and its source share one dictionary instance, and entry changes show in both.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed class LicenseResponse : IEquatable<LicenseResponse>
{
    public Version ServerVersion { get; set; }

    public string License { get; set; }

    public string Token { get; set; }

    public IDictionary<string, string> AssemblyKeyByName { get; set; }

    public override string ToString()
    {
        return $@"ServerVersion={ServerVersion}, License={License}, Token={Token}, AssemblyKeyByName={AssemblyKeyByName}";
    }

    public static bool operator !=(LicenseResponse left, LicenseResponse right)
    {
        return !object.Equals((object) left, (object) right);
    }

    public static bool operator ==(LicenseResponse left, LicenseResponse right)
    {
        return object.Equals((object) left, (object) right);
    }

    public override int GetHashCode()
    {
        // Version overrides GetHashCode from its components, so two separately parsed equal
        // versions hash alike; a null version contributes 0.
        var num1 = 47 * 17 + (object.ReferenceEquals((object) this.ServerVersion, (object) null) ? 0 : this.ServerVersion.GetHashCode());
        var license = this.License ?? string.Empty;
        int num2;
        if (license.Length == 0)
        {
            num2 = 0;
        }
        else
        {
            var ch = license[0];
            var length = license.Length;
            if (length <= 1)
            {
                num2 = (int)ch;
            }
            else
            {
                var num3 = (int)ch;
                for (var index = 1; index < length; ++index)
                    num3 += ((int)license[index] << index % ((int)byte.MaxValue / 4)) ^ license[length - index - 1];
                num2 = num3;
            }
        }
        // The dictionary term comes from GetOrderIndependentHashCodeWithDenormalization with
        // StringComparer.Ordinal.GetHashCode as the hasher. It sits between License and Token in
        // the chain, so reordering the terms changes every hash value.
        var num4 = (num1 * 17 + num2) * 17 + this.AssemblyKeyByName.GetOrderIndependentHashCodeWithDenormalization<string, string>(StringComparer.Ordinal.GetHashCode);
        // Token uses the same character-mixing hash as License, and null is treated as empty.
        var token = this.Token ?? string.Empty;
        int num5;
        if (token.Length == 0)
        {
            num5 = 0;
        }
        else
        {
            var ch = token[0];
            var length = token.Length;
            if (length <= 1)
            {
                num5 = (int)ch;
            }
            else
            {
                var num3 = (int)ch;
                for (var index = 1; index < length; ++index)
                    num3 += ((int)token[index] << index % ((int)byte.MaxValue / 4)) ^ token[length - index - 1];
                num5 = num3;
            }
        }
        return num4 * 17 + num5;
    }

    public override bool Equals(object other)
    {
        return this.Equals(other as LicenseResponse);
    }

    public bool Equals(LicenseResponse other)
    {
        // ServerVersion goes through object.Equals, so two nulls are equal and otherwise Version's
        // value equality applies. The dictionary is compared by reference first and only then
        // through DictEquals.
        return other != null && (object.ReferenceEquals((object) this, (object) other) || (object.ReferenceEquals((object) this.ServerVersion, (object) other.ServerVersion) || object.Equals(this.ServerVersion, other.ServerVersion)) && (object.ReferenceEquals((object) this.License, (object) other.License) || string.Equals(this.License, other.License)) && (object.ReferenceEquals((object) this.AssemblyKeyByName, (object) other.AssemblyKeyByName) || this.AssemblyKeyByName.DictEquals<string, string>(other.AssemblyKeyByName)) && (object.ReferenceEquals((object) this.Token, (object) other.Token) || string.Equals(this.Token, other.Token)));
    }

    public LicenseResponse Clone()
    {
        // Only references are copied: the Version and the dictionary are shared with the original.
        return ((LicenseResponse) this.MemberwiseClone()) ?? throw new InvalidOperationException("Failure to clone the object");
    }
}
