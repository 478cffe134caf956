using System;
using System.Collections.Generic;
using LorraLia.Loader.Shared.Api;

namespace LorraLia.Loader.Shared.Api
{
	public sealed partial class LoginRequest : IEquatable<LoginRequest>
	{
		private string username;

		private string passwordHash;

		private string clientVersion;

		private string userIp;

		private string machineName;

		private string environmentInfo;

		/// <summary>
		/// The type is part of both the hash and the equality check. The class is sealed, so this
		/// is always LoginRequest and equality depends only on the fields.
		/// </summary>
		private Type EqualityContract
		{
			get
			{
				return typeof(LoginRequest);
			}
		}

		public string Username
		{
			get
			{
				return username;
			}
			set
			{
				username = value;
			}
		}

		public string PasswordHash
		{
			get
			{
				return passwordHash;
			}
			set
			{
				passwordHash = value;
			}
		}

		public string ClientVersion
		{
			get
			{
				return clientVersion;
			}
			set
			{
				clientVersion = value;
			}
		}

		public string UserIp
		{
			get
			{
				return userIp;
			}
			set
			{
				userIp = value;
			}
		}

		public string MachineName
		{
			get
			{
				return machineName;
			}
			set
			{
				machineName = value;
			}
		}

		public string EnvironmentInfo
		{
			get
			{
				return environmentInfo;
			}
			set
			{
				environmentInfo = value;
			}
		}

		public LoginRequest()
		{
		}

		public static bool operator !=(LoginRequest r1, LoginRequest r2)
		{
			// Defined through ==, so any change to == or Equals changes this operator as well.
			return (r1 == r2 ? 1 : 0) == ResourceBlobs.GetInt32(1);
		}

		public static bool operator ==(LoginRequest r1, LoginRequest r2)
		{
			// The same reference, or both null, is handled before any field is read.
			if ((object)r1 == (object)r2)
			{
				return ResourceBlobs.GetInt32(0) != 0;
			}
			// A null left side returns here, so Equals is never called on null. A null right side
			// reaches Equals, which handles it.
			if ((object)r1 == null)
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			return r1.Equals(r2);
		}

		public override int GetHashCode()
		{
			// Folds the type hash and then each field, in declaration order, by multiplying the
			// running value by the same factor and adding the next hash. A null field adds zero.
			// The field order must match the one Equals checks, or equal requests could hash
			// apart.
			return (((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(username)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(passwordHash)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(clientVersion)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(userIp)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(machineName)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(environmentInfo);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as LoginRequest);
		}

		public bool Equals(LoginRequest other)
		{
			// Compares fields in declaration order and stops at the first mismatch. A null other
			// never matches. Null strings on both sides count as equal under the default comparer.
			if ((object)other == null
				|| EqualityContract != other.EqualityContract
				|| !EqualityComparer<string>.Default.Equals(username, other.username)
				|| !EqualityComparer<string>.Default.Equals(passwordHash, other.passwordHash)
				|| !EqualityComparer<string>.Default.Equals(clientVersion, other.clientVersion)
				|| !EqualityComparer<string>.Default.Equals(userIp, other.userIp)
				|| !EqualityComparer<string>.Default.Equals(machineName, other.machineName))
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			return EqualityComparer<string>.Default.Equals(environmentInfo, other.environmentInfo);
		}

		/// <summary>
		/// The copy has the same field values and compares equal to this instance.
		/// </summary>
		public LoginRequest Clone()
		{
			return new LoginRequest(this);
		}
	}

	public sealed partial class LoginResult : IEquatable<LoginResult>
	{
		private Version serverVersion;

		private string license;

		private string token;

		private IDictionary<string, string> assemblyKeyByName;

		private Type EqualityContract
		{
			get
			{
				return typeof(LoginResult);
			}
		}

		public Version ServerVersion
		{
			get
			{
				return serverVersion;
			}
			set
			{
				serverVersion = value;
			}
		}

		public string License
		{
			get
			{
				return license;
			}
			set
			{
				license = value;
			}
		}

		public string Token
		{
			get
			{
				return token;
			}
			set
			{
				token = value;
			}
		}

		public IDictionary<string, string> AssemblyKeyByName
		{
			get
			{
				return assemblyKeyByName;
			}
			set
			{
				assemblyKeyByName = value;
			}
		}

		public LoginResult()
		{
		}

		public static bool operator !=(LoginResult r1, LoginResult r2)
		{
			return (r1 == r2 ? 1 : 0) == ResourceBlobs.GetInt32(1);
		}

		public static bool operator ==(LoginResult r1, LoginResult r2)
		{
			if ((object)r1 == (object)r2)
			{
				return ResourceBlobs.GetInt32(0) != 0;
			}
			if ((object)r1 == null)
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			return r1.Equals(r2);
		}

		public override int GetHashCode()
		{
			// The assembly key map is hashed and compared through its own Equals. For
			// Dictionary<string,string> that is reference identity, so two results holding equal
			// but separate maps count as different.
			return (((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ResourceBlobs.GetInt32(42) + EqualityComparer<Version>.Default.GetHashCode(serverVersion)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(license)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(token)) * ResourceBlobs.GetInt32(42) + EqualityComparer<IDictionary<string, string>>.Default.GetHashCode(assemblyKeyByName);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as LoginResult);
		}

		public bool Equals(LoginResult other)
		{
			if ((object)other == null
				|| EqualityContract != other.EqualityContract
				|| !EqualityComparer<Version>.Default.Equals(serverVersion, other.serverVersion)
				|| !EqualityComparer<string>.Default.Equals(license, other.license)
				|| !EqualityComparer<string>.Default.Equals(token, other.token))
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			// As in the hash, the map is compared by its own Equals, not entry by entry. Keep this
			// in step with GetHashCode so that equal results always share a hash code.
			return EqualityComparer<IDictionary<string, string>>.Default.Equals(assemblyKeyByName, other.assemblyKeyByName);
		}

		/// <summary>
		/// The copy is a new record. The assembly key map is not compared entry by entry, so
		/// whether the clone equals this one depends on whether it holds the same map.
		/// </summary>
		public LoginResult Clone()
		{
			return new LoginResult(this);
		}
	}

	public sealed class Credentials : IEquatable<Credentials>
	{
		private string username;

		private string passwordHash;

		private Type EqualityContract
		{
			get
			{
				return typeof(Credentials);
			}
		}

		public string Username
		{
			get
			{
				return username;
			}
			set
			{
				username = value;
			}
		}

		public string PasswordHash
		{
			get
			{
				return passwordHash;
			}
			set
			{
				passwordHash = value;
			}
		}

		/// <summary>
		/// A field-by-field copy. Strings are immutable, so sharing them does not tie the two
		/// copies together.
		/// </summary>
		private Credentials(Credentials other)
		{
			username = other.username;
			passwordHash = other.passwordHash;
		}

		public Credentials()
		{
		}

		public static bool operator !=(Credentials r1, Credentials r2)
		{
			return (r1 == r2 ? 1 : 0) == ResourceBlobs.GetInt32(1);
		}

		public static bool operator ==(Credentials r1, Credentials r2)
		{
			if ((object)r1 == (object)r2)
			{
				return ResourceBlobs.GetInt32(0) != 0;
			}
			if ((object)r1 == null)
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			return r1.Equals(r2);
		}

		public override int GetHashCode()
		{
			// Hashes the type, then the user name, then the password hash, in the same order
			// Equals compares them.
			return (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(username)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(passwordHash);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Credentials);
		}

		public bool Equals(Credentials other)
		{
			// Two credentials are equal only when both the user name and the password hash match
			// exactly, including case.
			if ((object)other == null
				|| EqualityContract != other.EqualityContract
				|| !EqualityComparer<string>.Default.Equals(username, other.username))
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			return EqualityComparer<string>.Default.Equals(passwordHash, other.passwordHash);
		}

		public Credentials Clone()
		{
			return new Credentials(this);
		}
	}

	public sealed partial class ClientPayload : IEquatable<ClientPayload>
	{
		private string username;

		private string clientVersion;

		private string content;

		private Type EqualityContract
		{
			get
			{
				return typeof(ClientPayload);
			}
		}

		public string Username
		{
			get
			{
				return username;
			}
			set
			{
				username = value;
			}
		}

		public string ClientVersion
		{
			get
			{
				return clientVersion;
			}
			set
			{
				clientVersion = value;
			}
		}

		public string Content
		{
			get
			{
				return content;
			}
			set
			{
				content = value;
			}
		}

		public ClientPayload()
		{
		}

		public static bool operator !=(ClientPayload r1, ClientPayload r2)
		{
			return (r1 == r2 ? 1 : 0) == ResourceBlobs.GetInt32(1);
		}

		public static bool operator ==(ClientPayload r1, ClientPayload r2)
		{
			if ((object)r1 == (object)r2)
			{
				return ResourceBlobs.GetInt32(0) != 0;
			}
			if ((object)r1 == null)
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			return r1.Equals(r2);
		}

		public override int GetHashCode()
		{
			// The user name, client version and content are folded into the hash in the same order
			// Equals compares them.
			return ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(username)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(clientVersion)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(content);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ClientPayload);
		}

		public bool Equals(ClientPayload other)
		{
			// A payload whose content differs is unequal even when the user name and version
			// match.
			if ((object)other == null
				|| EqualityContract != other.EqualityContract
				|| !EqualityComparer<string>.Default.Equals(username, other.username)
				|| !EqualityComparer<string>.Default.Equals(clientVersion, other.clientVersion))
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			return EqualityComparer<string>.Default.Equals(content, other.content);
		}

		public ClientPayload Clone()
		{
			return new ClientPayload(this);
		}
	}

	public sealed class RecordId : IEquatable<RecordId>
	{
		private string id;

		private Type EqualityContract
		{
			get
			{
				return typeof(RecordId);
			}
		}

		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		/// <summary>
		/// Copies the single identifier string. Later changes to either instance do not affect the
		/// other.
		/// </summary>
		private RecordId(RecordId other)
		{
			id = other.id;
		}

		public RecordId()
		{
		}

		public static bool operator !=(RecordId r1, RecordId r2)
		{
			return (r1 == r2 ? 1 : 0) == ResourceBlobs.GetInt32(1);
		}

		public static bool operator ==(RecordId r1, RecordId r2)
		{
			if ((object)r1 == (object)r2)
			{
				return ResourceBlobs.GetInt32(0) != 0;
			}
			if ((object)r1 == null)
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			return r1.Equals(r2);
		}

		public override int GetHashCode()
		{
			// With one field, the hash is the type hash times the factor plus the identifier's
			// hash. A null identifier contributes zero.
			return EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(id);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as RecordId);
		}

		public bool Equals(RecordId other)
		{
			if ((object)other == null || EqualityContract != other.EqualityContract)
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			// Identifiers compare with ordinal, case-sensitive string equality.
			return EqualityComparer<string>.Default.Equals(id, other.id);
		}

		public RecordId Clone()
		{
			return new RecordId(this);
		}
	}

	public sealed class UserMessage : IEquatable<UserMessage>
	{
		private string userName;

		private string content;

		private Type EqualityContract
		{
			get
			{
				return typeof(UserMessage);
			}
		}

		public string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				userName = value;
			}
		}

		public string Content
		{
			get
			{
				return content;
			}
			set
			{
				content = value;
			}
		}

		/// <summary>
		/// A field-by-field copy of the user name and content.
		/// </summary>
		private UserMessage(UserMessage other)
		{
			userName = other.userName;
			content = other.content;
		}

		public UserMessage()
		{
		}

		public static bool operator !=(UserMessage r1, UserMessage r2)
		{
			return (r1 == r2 ? 1 : 0) == ResourceBlobs.GetInt32(1);
		}

		public static bool operator ==(UserMessage r1, UserMessage r2)
		{
			if ((object)r1 == (object)r2)
			{
				return ResourceBlobs.GetInt32(0) != 0;
			}
			if ((object)r1 == null)
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			return r1.Equals(r2);
		}

		public override int GetHashCode()
		{
			// Combines the user name and then the content, matching the order used in Equals.
			return (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(userName)) * ResourceBlobs.GetInt32(42) + EqualityComparer<string>.Default.GetHashCode(content);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as UserMessage);
		}

		public bool Equals(UserMessage other)
		{
			if ((object)other == null
				|| EqualityContract != other.EqualityContract
				|| !EqualityComparer<string>.Default.Equals(userName, other.userName))
			{
				return ResourceBlobs.GetInt32(1) != 0;
			}
			return EqualityComparer<string>.Default.Equals(content, other.content);
		}

		public UserMessage Clone()
		{
			return new UserMessage(this);
		}
	}
}
