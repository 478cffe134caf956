using System;
using RestEase;
using System.Net.Http;
using System.Collections.Generic;
using TordaLor.Extensions;

#pragma warning disable
namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class LoginRequest : System.IEquatable<LoginRequest>
    {
        private string _Username;
        private string _PasswordHash;
        private string _ClientVersion;
        private string _UserIp;
        private string _MachineName;
        private string _EnvironmentInfo;

        /// <summary>
        /// This is compared inside Equals so that instances of different types are never equal,
        /// even when their field values match.
        /// </summary>
        private System.Type EqualityContract => typeof(LoginRequest);
        public string Username
        {
            get => _Username;
            set => _Username = value;
        }

        public string PasswordHash
        {
            get => _PasswordHash;
            set => _PasswordHash = value;
        }

        public string ClientVersion
        {
            get => _ClientVersion;
            set => _ClientVersion = value;
        }

        public string UserIp
        {
            get => _UserIp;
            set => _UserIp = value;
        }

        public string MachineName
        {
            get => _MachineName;
            set => _MachineName = value;
        }

        public string EnvironmentInfo
        {
            get => _EnvironmentInfo;
            set => _EnvironmentInfo = value;
        }

        /// <summary>
        /// Two nulls compare equal through ReferenceEquals. A null left side never reaches Equals,
        /// so it cannot throw.
        /// </summary>
        public static bool operator ==(LoginRequest left, LoginRequest right) => ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        public static bool operator !=(LoginRequest left, LoginRequest right) => !(left == right);
        /// <summary>
        /// Each field hash is folded in with the multiplier -1521134295. Overflow wraps silently,
        /// because default C# arithmetic is unchecked. A null field hashes as 0 and leaves that
        /// step as a plain multiply. The fields are mutable, so an instance must not change while
        /// it is a key in a hash set or dictionary, or later lookups will miss it.
        /// </summary>
        public override int GetHashCode() => (((((EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Username)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_PasswordHash)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_ClientVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_UserIp)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_MachineName)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_EnvironmentInfo);
        public override bool Equals(object obj) => Equals(obj as LoginRequest);
        /// <summary>
        /// Equality is by value over all six fields plus EqualityContract. Two null fields compare
        /// equal. The password hash takes part, so two requests that differ only in it are unequal.
        /// </summary>
        public bool Equals(LoginRequest other) => ReferenceEquals(this, other) || (!ReferenceEquals(other, null) && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(_Username, other._Username) && EqualityComparer<string>.Default.Equals(_PasswordHash, other._PasswordHash) && EqualityComparer<string>.Default.Equals(_ClientVersion, other._ClientVersion) && EqualityComparer<string>.Default.Equals(_UserIp, other._UserIp) && EqualityComparer<string>.Default.Equals(_MachineName, other._MachineName) && EqualityComparer<string>.Default.Equals(_EnvironmentInfo, other._EnvironmentInfo));
        public LoginRequest Clone() => new LoginRequest(this);

        public LoginRequest()
        {
        }
    }

    public sealed partial class LoginResponse : System.IEquatable<LoginResponse>
    {
        private System.Version _ServerVersion;
        private string _License;
        private string _Token;
        private System.Collections.Generic.IDictionary<string, string> _AssemblyKeyByName;

        private System.Type EqualityContract => typeof(LoginResponse);
        public System.Version ServerVersion
        {
            get => _ServerVersion;
            set => _ServerVersion = value;
        }

        public string License
        {
            get => _License;
            set => _License = value;
        }

        public string Token
        {
            get => _Token;
            set => _Token = value;
        }

        /// <summary>
        /// This maps a name to a key string. It may be null, and both Equals and GetHashCode accept
        /// a null value here.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, string> AssemblyKeyByName
        {
            get => _AssemblyKeyByName;
            set => _AssemblyKeyByName = value;
        }

        public static bool operator ==(LoginResponse left, LoginResponse right) => ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        public static bool operator !=(LoginResponse left, LoginResponse right) => !(left == right);
        /// <summary>
        /// The dictionary's hash comes from its own GetHashCode. For Dictionary&lt;string,
        /// string&gt;, that depends on the instance, not on its entries.
        /// </summary>
        public override int GetHashCode() => (((EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<System.Version>.Default.GetHashCode(_ServerVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_License)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Token)) * -1521134295 + EqualityComparer<System.Collections.Generic.IDictionary<string, string>>.Default.GetHashCode(_AssemblyKeyByName);
        public override bool Equals(object obj) => Equals(obj as LoginResponse);
        /// <summary>
        /// AssemblyKeyByName is compared with the dictionary's own Equals, not entry by entry. For
        /// Dictionary&lt;string, string&gt;, two maps with identical entries are equal only if they
        /// are the same instance. ServerVersion is compared by value through System.Version
        /// equality.
        /// </summary>
        public bool Equals(LoginResponse other) => ReferenceEquals(this, other) || (!ReferenceEquals(other, null) && EqualityContract == other.EqualityContract && EqualityComparer<System.Version>.Default.Equals(_ServerVersion, other._ServerVersion) && EqualityComparer<string>.Default.Equals(_License, other._License) && EqualityComparer<string>.Default.Equals(_Token, other._Token) && EqualityComparer<System.Collections.Generic.IDictionary<string, string>>.Default.Equals(_AssemblyKeyByName, other._AssemblyKeyByName));
        public LoginResponse Clone() => new LoginResponse(this);

        public LoginResponse()
        {
        }
    }

    /// <summary>
    /// This class is sealed and has no partial part, so its copy constructor below is the whole
    /// cloning logic.
    /// </summary>
    public sealed class Credentials : System.IEquatable<Credentials>
    {
        private string _Username;
        private string _PasswordHash;

        private System.Type EqualityContract => typeof(Credentials);
        public string Username
        {
            get => _Username;
            set => _Username = value;
        }

        public string PasswordHash
        {
            get => _PasswordHash;
            set => _PasswordHash = value;
        }

        public static bool operator ==(Credentials left, Credentials right) => ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        public static bool operator !=(Credentials left, Credentials right) => !(left == right);
        /// <summary>
        /// Username and PasswordHash are folded in that order. Reordering the terms changes every
        /// hash value but does not change equality.
        /// </summary>
        public override int GetHashCode() => (EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Username)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_PasswordHash);
        public override bool Equals(object obj) => Equals(obj as Credentials);
        public bool Equals(Credentials other) => ReferenceEquals(this, other) || (!ReferenceEquals(other, null) && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(_Username, other._Username) && EqualityComparer<string>.Default.Equals(_PasswordHash, other._PasswordHash));
        /// <summary>
        /// Clone is a shallow copy. Strings are immutable, so the clone and the original cannot
        /// affect each other through these fields.
        /// </summary>
        public Credentials Clone() => new Credentials(this);

        /// <summary>
        /// This copies fields directly rather than going through the setters. Any field added to
        /// this class must also be copied here, or Clone will drop it.
        /// </summary>
        private Credentials(Credentials original)
        {
            _Username = original._Username;
            _PasswordHash = original._PasswordHash;
        }

        public Credentials()
        {
        }
    }

    public sealed partial class ShareRequest : System.IEquatable<ShareRequest>
    {
        private string _Username;
        private string _ClientVersion;
        private string _Content;

        private System.Type EqualityContract => typeof(ShareRequest);
        public string Username
        {
            get => _Username;
            set => _Username = value;
        }

        public string ClientVersion
        {
            get => _ClientVersion;
            set => _ClientVersion = value;
        }

        public string Content
        {
            get => _Content;
            set => _Content = value;
        }

        public static bool operator ==(ShareRequest left, ShareRequest right) => ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        public static bool operator !=(ShareRequest left, ShareRequest right) => !(left == right);
        /// <summary>
        /// Content is included in the hash, so hashing a request costs time in proportion to the
        /// length of its content.
        /// </summary>
        public override int GetHashCode() => ((EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Username)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_ClientVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Content);
        public override bool Equals(object obj) => Equals(obj as ShareRequest);
        public bool Equals(ShareRequest other) => ReferenceEquals(this, other) || (!ReferenceEquals(other, null) && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(_Username, other._Username) && EqualityComparer<string>.Default.Equals(_ClientVersion, other._ClientVersion) && EqualityComparer<string>.Default.Equals(_Content, other._Content));
        public ShareRequest Clone() => new ShareRequest(this);

        public ShareRequest()
        {
        }
    }

    /// <summary>
    /// This carries only the id of the share the server created. That id is the value GetShare
    /// takes as its shareId.
    /// </summary>
    public sealed class ShareCreatedResult : System.IEquatable<ShareCreatedResult>
    {
        private string _Id;

        private System.Type EqualityContract => typeof(ShareCreatedResult);
        public string Id
        {
            get => _Id;
            set => _Id = value;
        }

        public static bool operator ==(ShareCreatedResult left, ShareCreatedResult right) => ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        public static bool operator !=(ShareCreatedResult left, ShareCreatedResult right) => !(left == right);
        /// <summary>
        /// With one field, the hash is the type's hash times -1521134295 plus the hash of Id. A
        /// null Id adds 0.
        /// </summary>
        public override int GetHashCode() => EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Id);
        public override bool Equals(object obj) => Equals(obj as ShareCreatedResult);
        public bool Equals(ShareCreatedResult other) => ReferenceEquals(this, other) || (!ReferenceEquals(other, null) && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(_Id, other._Id));
        public ShareCreatedResult Clone() => new ShareCreatedResult(this);

        /// <summary>
        /// Any field added to this class must also be copied here, or Clone will drop it.
        /// </summary>
        private ShareCreatedResult(ShareCreatedResult original)
        {
            _Id = original._Id;
        }

        public ShareCreatedResult()
        {
        }
    }

    /// <summary>
    /// The property is named UserName while its field is _Username. Equals and GetHashCode use the
    /// field, so both names refer to the same value.
    /// </summary>
    public sealed class SharedContent : System.IEquatable<SharedContent>
    {
        private string _Username;
        private string _Content;

        private System.Type EqualityContract => typeof(SharedContent);
        /// <summary>
        /// Code that reads this property by name must use the spelling UserName, which differs from
        /// the Username used in the request types.
        /// </summary>
        public string UserName
        {
            get => _Username;
            set => _Username = value;
        }

        public string Content
        {
            get => _Content;
            set => _Content = value;
        }

        public static bool operator ==(SharedContent left, SharedContent right) => ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        public static bool operator !=(SharedContent left, SharedContent right) => !(left == right);
        public override int GetHashCode() => (EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Username)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_Content);
        public override bool Equals(object obj) => Equals(obj as SharedContent);
        /// <summary>
        /// Two shares are equal when both their user name and their content match. The share id is
        /// not part of this type.
        /// </summary>
        public bool Equals(SharedContent other) => ReferenceEquals(this, other) || (!ReferenceEquals(other, null) && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(_Username, other._Username) && EqualityComparer<string>.Default.Equals(_Content, other._Content));
        public SharedContent Clone() => new SharedContent(this);

        /// <summary>
        /// Any field added to this class must also be copied here, or Clone will drop it.
        /// </summary>
        private SharedContent(SharedContent original)
        {
            _Username = original._Username;
            _Content = original._Content;
        }

        public SharedContent()
        {
        }
    }
}
#pragma warning restore
