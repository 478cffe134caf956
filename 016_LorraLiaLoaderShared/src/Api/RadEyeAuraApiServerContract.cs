using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using RestEase;

namespace LorraLia.Loader.Shared.Api;

public sealed class LoginRequest : IEquatable<LoginRequest>
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }

    public string UserIp { get; set; }

    public string MachineName { get; set; }

    public string EnvironmentInfo { get; set; }

    public Guid ApplicationInstanceId { get; set; }

    public override string ToString()
    {
        return $"{nameof(Username)}: {Username}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}";
    }

    public static bool operator !=(LoginRequest left, LoginRequest right)
    {
        return !(left == right);
    }

    public static bool operator ==(LoginRequest left, LoginRequest right)
    {
        if (left is null && right is null)
        {
            return true;
        }

        if (left is null || right is null)
        {
            return false;
        }

        return
            string.Equals(left.Username, right.Username) &&
            string.Equals(left.PasswordHash, right.PasswordHash) &&
            string.Equals(left.EnvironmentInfo, right.EnvironmentInfo) &&
            left.ApplicationInstanceId == right.ApplicationInstanceId;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Username, PasswordHash, ApplicationInstanceId);
    }

    public override bool Equals(object obj)
    {
        return obj is LoginRequest other && Equals(other);
    }

    public bool Equals(LoginRequest other)
    {
        return other == this;
    }
        
    public LoginRequest Clone()
    {
        return (LoginRequest)MemberwiseClone();
    }
}

public sealed class LoginResult : IEquatable<LoginResult>
{
    public Version ServerVersion { get; set; }
        
    public string License { get; set; }

    public string Token { get; set; }

    public IDictionary<string, string> AssemblyKeyByName { get; set; }

    public override string ToString()
    {
        return $"{nameof(License)}: {License}, {nameof(Token)}: {Token}, {nameof(AssemblyKeyByName)}: {AssemblyKeyByName}";
    }

    public static bool operator !=(LoginResult left, LoginResult right)
    {
        return !(left == right);
    }

    public static bool operator ==(LoginResult left, LoginResult right)
    {
        if (left is null && right is null)
        {
            return true;
        }

        if (left is null || right is null)
        {
            return false;
        }

        return
            string.Equals(left.License, right.License) &&
            string.Equals(left.Token, right.Token) &&
            Equals(left.AssemblyKeyByName, right.AssemblyKeyByName);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(License, Token, AssemblyKeyByName);
    }

    public override bool Equals(object obj)
    {
        return obj is LoginResult other && Equals(other);
    }

    public bool Equals(LoginResult other)
    {
        return other == this;
    }
        
    public LoginResult Clone()
    {
        return (LoginResult)MemberwiseClone();
    }
}

public sealed class Credentials : IEquatable<Credentials>
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }
        
    public override string ToString()
    {
        return $"{nameof(Username)}: {Username}";
    }

    public static bool operator !=(Credentials left, Credentials right)
    {
        return !(left == right);
    }

    public static bool operator ==(Credentials left, Credentials right)
    {
        if (left is null && right is null)
        {
            return true;
        }

        if (left is null || right is null)
        {
            return false;
        }

        return
            string.Equals(left.Username, right.Username) &&
            string.Equals(left.PasswordHash, right.PasswordHash);
    }

    public override int GetHashCode()
    {
        return System.HashCode.Combine(Username, PasswordHash);
    }

    public override bool Equals(object obj)
    {
        return obj is Credentials other && Equals(other);
    }

    public bool Equals(Credentials other)
    {
        return other == this;
    }
        
    public Credentials Clone()
    {
        return (Credentials)MemberwiseClone();
    }
}

public sealed class UpdateRequest : IEquatable<UpdateRequest>
{
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }

    public override string ToString()
    {
        return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(Content)}: {Content}";
    }

    public static bool operator !=(UpdateRequest left, UpdateRequest right)
    {
        return !(left == right);
    }

    public static bool operator ==(UpdateRequest left, UpdateRequest right)
    {
        if (left is null && right is null)
        {
            return true;
        }

        if (left is null || right is null)
        {
            return false;
        }

        return
            string.Equals(left.Username, right.Username) &&
            string.Equals(left.ClientVersion, right.ClientVersion) &&
            string.Equals(left.Content, right.Content);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Username, ClientVersion, Content);
    }

    public override bool Equals(object obj)
    {
        return obj is UpdateRequest other && Equals(other);
    }

    public bool Equals(UpdateRequest other)
    {
        return other == this;
    }
        
    public UpdateRequest Clone()
    {
        return (UpdateRequest)MemberwiseClone();
    }
}

public sealed class ItemId : IEquatable<ItemId>
{
    public string Id { get; set; }

    public override string ToString()
    {
        return $"{nameof(Id)}: {Id}";
    }

    public static bool operator !=(ItemId left, ItemId right)
    {
        return !(left == right);
    }

    public static bool operator ==(ItemId left, ItemId right)
    {
        if (left is null && right is null)
        {
            return true;
        }

        if (left is null || right is null)
        {
            return false;
        }

        return
            string.Equals(left.Id, right.Id);
    }

    public override int GetHashCode()
    {
        return Id?.GetHashCode() ?? 0;
    }

    public override bool Equals(object obj)
    {
        return obj is ItemId other && Equals(other);
    }

    public bool Equals(ItemId other)
    {
        return other == this;
    }
        
    public ItemId Clone()
    {
        return (ItemId)MemberwiseClone();
    }
}

public sealed class UserMessage : IEquatable<UserMessage>
{
    public string UserName { get; set; }

    public string Content { get; set; }

    public override string ToString()
    {
        return $"{nameof(UserName)}: {UserName}, {nameof(Content)}: {Content}";
    }

    public static bool operator !=(UserMessage left, UserMessage right)
    {
        return !(left == right);
    }

    public static bool operator ==(UserMessage left, UserMessage right)
    {
        if (left is null && right is null)
        {
            return true;
        }

        if (left is null || right is null)
        {
            return false;
        }

        return
            string.Equals(left.UserName, right.UserName) &&
            string.Equals(left.Content, right.Content);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(UserName, Content);
    }

    public override bool Equals(object obj)
    {
        return obj is UserMessage other && Equals(other);
    }

    public bool Equals(UserMessage other)
    {
        return other == this;
    }
        
    public UserMessage Clone()
    {
        return (UserMessage)MemberwiseClone();
    }
}
