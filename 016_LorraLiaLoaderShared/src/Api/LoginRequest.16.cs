/*
 * Holds the fields a client sends to log in: user name, password hash, client version, IP, machine
 * name, environment text and an application instance Guid. Equals compares the Guid and every
 * string except PasswordHash. GetHashCode uses a smaller subset of those fields, which keeps equal
 * objects hashing alike. ToString prints everything but PasswordHash, and == and != compare
 * references.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed class LoginRequest : IEquatable<LoginRequest>
{
    /// <summary>
    /// User name
    /// </summary>
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }

    public string UserIp { get; set; }
        
    public string MachineName { get; set; }

    public string EnvironmentInfo { get; set; }
        
    /// <summary>
    /// Guid is a value type, so an unset instance id is Guid.Empty rather than null.
    /// </summary>
    public Guid ApplicationInstanceId { get; set; }

    #region Boilerplate

    public override string ToString()
    {
        return $"{nameof(LoginRequest)}(" +
               $"{nameof(ApplicationInstanceId)}={ApplicationInstanceId}, " +
               $"{nameof(Username)}={Username}, " +
               $"{nameof(ClientVersion)}={ClientVersion}, " +
               $"{nameof(UserIp)}={UserIp}, " +
               $"{nameof(MachineName)}={MachineName}, " +
               $"{nameof(EnvironmentInfo)}={EnvironmentInfo}" +
               $")";
    }
        
    public static bool operator !=( LoginRequest left, LoginRequest right)
    {
        return !ReferenceEquals(left, right);
    }

    public static bool operator ==(LoginRequest left, LoginRequest right)
    {
        return ReferenceEquals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // MachineName and ApplicationInstanceId are compared in Equals but not hashed. Any
            // property added to the hash must also be compared in Equals, or equal objects could
            // hash differently.
            var hashCode = 37;
            hashCode = hashCode * 23 + (Username?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (ClientVersion?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (UserIp?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (EnvironmentInfo?.GetHashCode() ?? 0);
            return hashCode;
        }

    }

    public override bool Equals(object obj)
    {
        return Equals(obj as LoginRequest);
    }

    public bool Equals(LoginRequest other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (ReferenceEquals(null, other))
        {
            return false;
        }
            
        // Compares the Guid first, then the strings ordinally; a difference in PasswordHash alone
        // still leaves two requests equal.
        return EqualityComparer<Guid>.Default.Equals(ApplicationInstanceId, other.ApplicationInstanceId) &&
               string.Equals(Username, other.Username) &&
               string.Equals(ClientVersion, other.ClientVersion) &&
               string.Equals(UserIp, other.UserIp) &&
               string.Equals(MachineName, other.MachineName) &&
               string.Equals(EnvironmentInfo, other.EnvironmentInfo);
    }
        
    public LoginRequest Clone(){return (LoginRequest)MemberwiseClone();}
        
#endregion
}
