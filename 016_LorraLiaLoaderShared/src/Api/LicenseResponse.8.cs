/*
 * Carries a server's license answer: the server version, a license string, a token and a map from
 * assembly name to key. Equals compares only License and Token, while GetHashCode also mixes in
 * the dictionary's own hash. ServerVersion takes part in neither, and == and != compare
 * references.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed class LicenseResponse : IEquatable<LicenseResponse>
{
    /// <summary>
    /// Version of a server
    /// </summary>
    public Version ServerVersion { get; set; }

    public string License { get; set; }

    public string Token { get; set; }

    public IDictionary<string, string> AssemblyKeyByName { get; set; }

    #region Boilerplate

    public override string ToString()
    {
        // The dictionary is printed through its own ToString, which for Dictionary<TKey,TValue> is
        // the type name rather than its entries.
        return $"{nameof(LicenseResponse)}(" +
               $"{nameof(ServerVersion)}={ServerVersion}, " +
               $"{nameof(License)}={License}, " +
               $"{nameof(Token)}={Token}, " +
               $"{nameof(AssemblyKeyByName)}={AssemblyKeyByName}" +
               $")";
    }
        
    public static bool operator !=( LicenseResponse left, LicenseResponse right)
    {
        return !ReferenceEquals(left, right);
    }

    public static bool operator ==(LicenseResponse left, LicenseResponse right)
    {
        return ReferenceEquals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 37;
            hashCode = hashCode * 23 + (License?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (Token?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (AssemblyKeyByName?.GetHashCode() ?? 0);
            return hashCode;
        }

    }

    public override bool Equals(object obj)
    {
        return Equals(obj as LicenseResponse);
    }

    public bool Equals(LicenseResponse other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (ReferenceEquals(null, other))
        {
            return false;
        }
            
        return string.Equals(License, other.License) &&
               string.Equals(Token, other.Token);
    }
        
    /// <summary>
    /// Clone is shallow, so the copy shares the same AssemblyKeyByName dictionary and Version
    /// instance and changes to the map show in both.
    /// </summary>
    public LicenseResponse Clone(){return (LicenseResponse)MemberwiseClone();}
        
#endregion
}
