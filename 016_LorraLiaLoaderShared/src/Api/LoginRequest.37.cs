/*
 * Carries the login details a client sends: user name, password hash, client version, IP, machine
 * name, environment text and an instance Guid. Equality and hashing use only
 * ApplicationInstanceId, ClientVersion and Username, so two requests that differ only in password
 * hash, IP, machine or environment compare equal. ToString likewise prints just the user name and
 * client version, and CloneLoginRequest copies all seven properties.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class LoginRequest : IEquatable <LoginRequest>
{
    public string Username { get; set; }
    
    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }

    public string UserIp { get; set; }
    
    public string MachineName { get; set; }
    
    public string EnvironmentInfo { get; set; }
    
    /// <summary>
    /// A Guid is a value type, so an unset id is Guid.Empty rather than null.
    /// </summary>
    public Guid ApplicationInstanceId { get; set; }


    public override string ToString()
    {
        return $"[LoginRequest Username={Username}, ClientVersion={ClientVersion}]";
    }

    public static bool operator !=(LoginRequest left, LoginRequest right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(LoginRequest left, LoginRequest right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Multiplication binds tighter than XOR, so this evaluates as (id*397) ^ (version*397)
            // ^ username, with null strings contributing 0.
            return ((ApplicationInstanceId.GetHashCode() * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0) * 397 ^ (Username != null ? Username.GetHashCode() : 0));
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

        return Equals((LoginRequest) obj);
    }

    public bool Equals(LoginRequest other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // The Guids compare by value; the strings go through object.Equals, which compares their
        // contents.
        return ApplicationInstanceId == other.ApplicationInstanceId && Equals(ClientVersion, other.ClientVersion) && Equals(Username, other.Username);
    }

    public LoginRequest CloneLoginRequest()
    {
        return new LoginRequest
        {
            Username = Username,
            PasswordHash = PasswordHash,
            ClientVersion = ClientVersion,
            UserIp = UserIp,
            MachineName = MachineName,
            EnvironmentInfo = EnvironmentInfo,
            ApplicationInstanceId = ApplicationInstanceId,
        };
    }
}
