/*
 * Plain data objects for the login exchange, user credentials, client content messages and item
 * identifiers, each with value equality over its properties. Every class uses the same pattern.
 * The typed Equals compares each property, and Equals(object) first handles null, the same
 * reference and a different type before calling it. The == and != operators go through the static
 * object.Equals, so null operands are settled before any typed comparison runs. Hash codes XOR the
 * property hashes together, so objects that compare Equal always get equal hashes.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LoginRequest : IEquatable<LoginRequest>
	{
		public string Username { get; set; }

		public string PasswordHash { get; set; }

		public string ClientVersion { get; set; }

		public string UserIp { get; set; }

		public string MachineName { get; set; }

		public string EnvironmentInfo { get; set; }

		public Guid ApplicationInstanceId { get; set; }

		#region Equality members

		/// <summary>
		/// String comparisons are ordinal and case-sensitive, and two null strings count as equal.
		/// The Guid is compared by value, so two requests that differ only in ApplicationInstanceId
		/// are unequal.
		/// </summary>
		public bool Equals(LoginRequest other)
		{
			if (ReferenceEquals(null, other))
				return false;

			return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash) && string.Equals(ClientVersion, other.ClientVersion) && string.Equals(UserIp, other.UserIp) && string.Equals(MachineName, other.MachineName) && string.Equals(EnvironmentInfo, other.EnvironmentInfo) && ApplicationInstanceId.Equals(other.ApplicationInstanceId);
		}

		public override string ToString()
		{
			// Only ClientVersion is printed, so logging a request shows no user name, password
			// hash, address or machine details.
			return $"{nameof(ClientVersion)}: {ClientVersion}";
		}
		
		public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            // The static object.Equals returns true when both operands are null or are the same
            // reference, and false when just one is null. Otherwise it calls the overridden
            // Equals(object).
            return !Equals(left, right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            return Equals(left, right);
        }

		public override int GetHashCode()
		{
			// The fold starts from 1, and a null property adds 0. XOR ignores order, so swapping
			// values between two string properties leaves the hash unchanged. Equality still tells
			// such objects apart.
			var hash = 1;
			hash ^= Username?.GetHashCode() ?? 0;
			hash ^= PasswordHash?.GetHashCode() ?? 0;
			hash ^= ClientVersion?.GetHashCode() ?? 0;
			hash ^= UserIp?.GetHashCode() ?? 0;
			hash ^= MachineName?.GetHashCode() ?? 0;
			hash ^= EnvironmentInfo?.GetHashCode() ?? 0;
			hash ^= ApplicationInstanceId.GetHashCode();
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			// The class is sealed, so this check only rejects objects of another type before the
			// cast below.
			if (obj.GetType() != GetType())
				return false;

			return Equals((LoginRequest) obj);
		}

		#endregion
	}
	public sealed class LoginResponse : IEquatable<LoginResponse>
	{
		public Version ServerVersion { get; set; }

		public string License { get; set; }

		public string Token { get; set; }

		public IDictionary<string, string> AssemblyKeyByName { get; set; }

		#region Equality members

		public bool Equals(LoginResponse other)
		{
			if (ReferenceEquals(null, other))
				return false;

			// The static Equals on AssemblyKeyByName uses the dictionary's own Equals.
			// Dictionary<TKey,TValue> does not override Equals, so with that type two responses
			// match only when they share one dictionary instance, not merely the same entries.
			return Equals(ServerVersion, other.ServerVersion) && string.Equals(License, other.License) && string.Equals(Token, other.Token) && Equals(AssemblyKeyByName, other.AssemblyKeyByName);
		}

		public override string ToString()
		{
			// Token and the assembly key map are left out of the text.
			return $"{nameof(ServerVersion)}: {ServerVersion}, {nameof(License)}: {License}";
		}
		
		public static bool operator !=(LoginResponse left, LoginResponse right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right)
        {
            return Equals(left, right);
        }

		public override int GetHashCode()
		{
			var hash = 1;
			hash ^= ServerVersion?.GetHashCode() ?? 0;
			hash ^= License?.GetHashCode() ?? 0;
			hash ^= Token?.GetHashCode() ?? 0;
			// This uses the dictionary's own GetHashCode, which stays consistent with the
			// comparison that Equals makes.
			hash ^= AssemblyKeyByName?.GetHashCode() ?? 0;
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			if (obj.GetType() != GetType())
				return false;

			return Equals((LoginResponse) obj);
		}

		#endregion
	}
	public sealed class UserCredentials : IEquatable<UserCredentials>
	{
		public string Username { get; set; }

		public string PasswordHash { get; set; }

		#region Equality members

		public bool Equals(UserCredentials other)
		{
			if (ReferenceEquals(null, other))
				return false;

			return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
		}

		public override string ToString()
		{
			// PasswordHash is left out, so only the user name appears in logs.
			return $"{nameof(Username)}: {Username}";
		}
		
		public static bool operator !=(UserCredentials left, UserCredentials right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(UserCredentials left, UserCredentials right)
        {
            return Equals(left, right);
        }

		public override int GetHashCode()
		{
			var hash = 1;
			hash ^= Username?.GetHashCode() ?? 0;
			hash ^= PasswordHash?.GetHashCode() ?? 0;
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			if (obj.GetType() != GetType())
				return false;

			return Equals((UserCredentials) obj);
		}

		#endregion
	}
	public sealed class ClientContentRequest : IEquatable<ClientContentRequest>
	{
		public string Username { get; set; }

		public string ClientVersion { get; set; }

		public string Content { get; set; }

		#region Equality members

		public bool Equals(ClientContentRequest other)
		{
			if (ReferenceEquals(null, other))
				return false;

			return string.Equals(Username, other.Username) && string.Equals(ClientVersion, other.ClientVersion) && string.Equals(Content, other.Content);
		}

		public override string ToString()
		{
			// Unlike the other types in this file, this one writes out every property, including
			// Content.
			return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(Content)}: {Content}";
		}
		
		public static bool operator !=(ClientContentRequest left, ClientContentRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(ClientContentRequest left, ClientContentRequest right)
        {
            return Equals(left, right);
        }

		public override int GetHashCode()
		{
			var hash = 1;
			hash ^= Username?.GetHashCode() ?? 0;
			hash ^= ClientVersion?.GetHashCode() ?? 0;
			hash ^= Content?.GetHashCode() ?? 0;
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			if (obj.GetType() != GetType())
				return false;

			return Equals((ClientContentRequest) obj);
		}

		#endregion
	}
	public sealed class ItemIdentifier : IEquatable<ItemIdentifier>
	{
		public string Id { get; set; }

		#region Equality members

		public bool Equals(ItemIdentifier other)
		{
			if (ReferenceEquals(null, other))
				return false;

			return string.Equals(Id, other.Id);
		}

		public override string ToString()
		{
			return $"{nameof(Id)}: {Id}";
		}
		
		public static bool operator !=(ItemIdentifier left, ItemIdentifier right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(ItemIdentifier left, ItemIdentifier right)
        {
            return Equals(left, right);
        }

		public override int GetHashCode()
		{
			var hash = 1;
			// Example: with Id null the result is 1 ^ 0 = 1.
			hash ^= Id?.GetHashCode() ?? 0;
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			if (obj.GetType() != GetType())
				return false;

			return Equals((ItemIdentifier) obj);
		}

		#endregion
	}
}
