/*
 * Defines plain message classes for a login and content exchange. They cover a login request with
 * user, client and machine details, and a response with a server version, license text, token and
 * a name-to-key map. Smaller credential, content, id and user-content messages follow. Each class
 * guards its reference-typed properties against null through Protobuf's
 * ProtoPreconditions.CheckNotNull and starts its strings as empty. Each also supplies value
 * equality, a hash and a Clone that builds a new instance property by property. The == operator
 * and Equals(object) both funnel into the typed Equals, so all three agree, and ToString on every
 * class returns an empty string.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using pb = global::Google.Protobuf;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login payload; the six string properties compare with ordinal, case-sensitive string
    /// equality in Equals, and the Guid compares by value.
    /// </summary>
    public sealed class LoginRequest : IEquatable<LoginRequest>
    {
        private string username_ = "";

        public string Username {
            get { return username_; }
            set {
                // CheckNotNull throws ArgumentNullException on null, so the field can never become
                // null. Code reading it may use Length or compare it without a null test.
                username_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        private string passwordHash_ = "";

        public string PasswordHash {
            get { return passwordHash_; }
            set {
                passwordHash_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        private string clientVersion_ = "";

        public string ClientVersion {
            get { return clientVersion_; }
            set {
                clientVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        private string userIp_ = "";

        public string UserIp {
            get { return userIp_; }
            set {
                userIp_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        private string machineName_ = "";

        public string MachineName {
            get { return machineName_; }
            set {
                machineName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        private string environmentInfo_ = "";

        public string EnvironmentInfo {
            get { return environmentInfo_; }
            set {
                environmentInfo_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>
        /// A value type, so it needs no null guard and starts as Guid.Empty until assigned.
        /// </summary>
        private Guid applicationInstanceId_;

        public Guid ApplicationInstanceId {
            get { return applicationInstanceId_; }
            set {
                applicationInstanceId_ = value;
            }
        }

        /// <summary>
        /// Returns an empty string rather than listing fields, so formatting an instance prints
        /// nothing, password hash included.
        /// </summary>
        public override string ToString() {
            return String.Empty;
        }

        public static bool operator !=(LoginRequest left, LoginRequest right) {
            return !(left == right);
        }

        /// <summary>
        /// The reference check comes first so that two nulls compare equal; after that a single
        /// null side is unequal, and otherwise the typed Equals decides field by field.
        /// </summary>
        public static bool operator ==(LoginRequest left, LoginRequest right) {
            if (ReferenceEquals(left, right)) {
                return true;
            }
            if (ReferenceEquals(left, null)) {
                return false;
            }
            if (ReferenceEquals(right, null)) {
                return false;
            }
            return left.Equals(right);
        }

        /// <summary>
        /// No field feeds the hash. It starts at 1 and is mixed only with itself, giving 1 ^ 31 =
        /// 30 for every instance.
        /// </summary>
        public override int GetHashCode() {
            int hash = 1;
            hash ^= hash * 31;
            return hash;
        }

        public override bool Equals(object other) {
            return Equals(other as LoginRequest);
        }

        /// <summary>
        /// Compares the fields in declaration order and returns at the first difference; "Bob" and
        /// "bob" differ because string != is ordinal.
        /// </summary>
        public bool Equals(LoginRequest other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (Username != other.Username) return false;
            if (PasswordHash != other.PasswordHash) return false;
            if (ClientVersion != other.ClientVersion) return false;
            if (UserIp != other.UserIp) return false;
            if (MachineName != other.MachineName) return false;
            if (EnvironmentInfo != other.EnvironmentInfo) return false;
            if (ApplicationInstanceId != other.ApplicationInstanceId) return false;
            return true;
        }

        /// <summary>
        /// Strings are immutable and Guid is a value, so copying through the setters yields an
        /// independent instance. The setters' null check cannot fire because the source fields are
        /// never null.
        /// </summary>
        public LoginRequest Clone() {
            return new LoginRequest {
                Username = Username,
                PasswordHash = PasswordHash,
                ClientVersion = ClientVersion,
                UserIp = UserIp,
                MachineName = MachineName,
                EnvironmentInfo = EnvironmentInfo,
                ApplicationInstanceId = ApplicationInstanceId
            };
        }

    }
    
    /// <summary>
    /// Login reply holding the server version, license text, token and a map from names to key
    /// strings.
    /// </summary>
    public sealed class LoginResponse : IEquatable<LoginResponse>
    {
        /// <summary>
        /// Has no initializer, so a new response holds null here even though the setter refuses
        /// null; GetHashCode and Clone both handle that null.
        /// </summary>
        private Version serverVersion_;

        public Version ServerVersion {
            get { return serverVersion_; }
            set {
                serverVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        private string license_ = "";

        public string License {
            get { return license_; }
            set {
                license_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        private string token_ = "";

        public string Token {
            get { return token_; }
            set {
                token_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>
        /// A new response starts with its own empty Dictionary. The setter stores the caller's
        /// dictionary itself, not a copy, so later changes made through that reference show up
        /// here.
        /// </summary>
        private IDictionary<string, string> assemblyKeyByName_ = new Dictionary<string, string>();

        public IDictionary<string, string> AssemblyKeyByName {
            get { return assemblyKeyByName_; }
            set {
                assemblyKeyByName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public override string ToString() {
            return String.Empty;
        }

        public static bool operator !=(LoginResponse left, LoginResponse right) {
            return !(left == right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right) {
            if (ReferenceEquals(left, right)) {
                return true;
            }
            if (ReferenceEquals(left, null)) {
                return false;
            }
            if (ReferenceEquals(right, null)) {
                return false;
            }
            return left.Equals(right);
        }

        /// <summary>
        /// XORs in the version when present, the strings when non-empty and only the map's entry
        /// count, not its contents, then applies hash ^= hash * 31. Example: null version, empty
        /// strings and empty map give 1 ^ 0 = 1, then 1 ^ 31 = 30. Every input is also compared in
        /// Equals, so equal responses hash alike.
        /// </summary>
        public override int GetHashCode() {
            int hash = 1;
            if (ServerVersion != null) hash ^= ServerVersion.GetHashCode();
            if (License.Length != 0) hash ^= License.GetHashCode();
            if (Token.Length != 0) hash ^= Token.GetHashCode();
            hash ^= assemblyKeyByName_.Count.GetHashCode();
            hash ^= hash * 31;
            return hash;
        }

        public override bool Equals(object other) {
            return Equals(other as LoginResponse);
        }

        public bool Equals(LoginResponse other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // System.Version overloads !=, so versions compare component by component and two null
            // versions count as equal.
            if (ServerVersion != other.ServerVersion) return false;
            if (License != other.License) return false;
            if (Token != other.Token) return false;
            // The count check is needed because Except alone accepts a larger other map. For
            // example, {a:1} against {a:1,b:2} leaves nothing in this-minus-other but differs in
            // count.
            if (assemblyKeyByName_.Count != other.assemblyKeyByName_.Count) return false;
            // KeyValuePair compares both key and value, so an entry with the same key but a
            // different value survives Except and makes the maps unequal.
            if (assemblyKeyByName_.Except(other.assemblyKeyByName_).Any()) return false;
            return true;
        }

        /// <summary>
        /// Assigns serverVersion_ directly to skip the setter's null check, so cloning a response
        /// whose version is still null works. The map is copied into a new Dictionary so clone and
        /// original do not share entries. The Version object itself is shared; System.Version has
        /// no setters.
        /// </summary>
        public LoginResponse Clone() {
            return new LoginResponse {
                serverVersion_ = serverVersion_,
                License = License,
                Token = Token,
                AssemblyKeyByName = new Dictionary<string, string>(AssemblyKeyByName)
            };
        }

    }
    
    /// <summary>
    /// Username and password-hash pair with ordinal equality over both strings.
    /// </summary>
    public sealed class UserCredentials : IEquatable<UserCredentials>
    {
        private string username_ = "";

        public string Username {
            get { return username_; }
            set {
                username_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        private string passwordHash_ = "";

        public string PasswordHash {
            get { return passwordHash_; }
            set {
                passwordHash_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public override string ToString() {
            return String.Empty;
        }

        public static bool operator !=(UserCredentials left, UserCredentials right) {
            return !(left == right);
        }

        public static bool operator ==(UserCredentials left, UserCredentials right) {
            if (ReferenceEquals(left, right)) {
                return true;
            }
            if (ReferenceEquals(left, null)) {
                return false;
            }
            if (ReferenceEquals(right, null)) {
                return false;
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Like LoginRequest, the hash uses neither field and is always 1 ^ 31 = 30.
        /// </summary>
        public override int GetHashCode() {
            int hash = 1;
            hash ^= hash * 31;
            return hash;
        }

        public override bool Equals(object other) {
            return Equals(other as UserCredentials);
        }

        public bool Equals(UserCredentials other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (Username != other.Username) return false;
            if (PasswordHash != other.PasswordHash) return false;
            return true;
        }

        public UserCredentials Clone() {
            return new UserCredentials {
                Username = Username,
                PasswordHash = PasswordHash
            };
        }

    }
    
    /// <summary>
    /// Carries a user name, a client version string and a content string, all compared ordinally.
    /// </summary>
    public sealed class ContentRequest : IEquatable<ContentRequest>
    {
        private string username_ = "";

        public string Username {
            get { return username_; }
            set {
                username_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        private string clientVersion_ = "";

        public string ClientVersion {
            get { return clientVersion_; }
            set {
                clientVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        private string content_ = "";

        public string Content {
            get { return content_; }
            set {
                content_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public override string ToString() {
            return String.Empty;
        }

        public static bool operator !=(ContentRequest left, ContentRequest right) {
            return !(left == right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right) {
            if (ReferenceEquals(left, right)) {
                return true;
            }
            if (ReferenceEquals(left, null)) {
                return false;
            }
            if (ReferenceEquals(right, null)) {
                return false;
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Empty strings are skipped, so an all-empty request hashes to 1 ^ 31 = 30, the same value
        /// as the field-less hashes above.
        /// </summary>
        public override int GetHashCode() {
            int hash = 1;
            if (Username.Length != 0) hash ^= Username.GetHashCode();
            if (ClientVersion.Length != 0) hash ^= ClientVersion.GetHashCode();
            if (Content.Length != 0) hash ^= Content.GetHashCode();
            hash ^= hash * 31;
            return hash;
        }

        public override bool Equals(object other) {
            return Equals(other as ContentRequest);
        }

        public bool Equals(ContentRequest other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (Username != other.Username) return false;
            if (ClientVersion != other.ClientVersion) return false;
            if (Content != other.Content) return false;
            return true;
        }

        public ContentRequest Clone() {
            return new ContentRequest {
                Username = Username,
                ClientVersion = ClientVersion,
                Content = Content
            };
        }

    }
    
    /// <summary>
    /// Wraps a single id string; Clone sits first in the class but copies through the setter like
    /// the other types.
    /// </summary>
    public sealed class IdRequest : IEquatable<IdRequest>
    {
        public IdRequest Clone() {
            return new IdRequest {
                Id = Id
            };
        }

        private string id_ = "";

        public string Id {
            get { return id_; }
            set {
                id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public override string ToString() {
            return String.Empty;
        }

        public static bool operator !=(IdRequest left, IdRequest right) {
            return !(left == right);
        }

        public static bool operator ==(IdRequest left, IdRequest right) {
            if (ReferenceEquals(left, right)) {
                return true;
            }
            if (ReferenceEquals(left, null)) {
                return false;
            }
            if (ReferenceEquals(right, null)) {
                return false;
            }
            return left.Equals(right);
        }

        public override int GetHashCode() {
            int hash = 1;
            // An empty id is left out of the hash, so an empty IdRequest hashes to 30.
            if (Id.Length != 0) hash ^= Id.GetHashCode();
            hash ^= hash * 31;
            return hash;
        }

        public override bool Equals(object other) {
            return Equals(other as IdRequest);
        }

        public bool Equals(IdRequest other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (Id != other.Id) return false;
            return true;
        }
    }
    
    /// <summary>
    /// Pairs a user name with a content string; its fields have no access modifier and are
    /// therefore private by C# default.
    /// </summary>
    public sealed class UserContentMessage : IEquatable<UserContentMessage> {

        string userName_ = "";

        public string UserName {
            get { return userName_; }
            set {
                userName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public UserContentMessage Clone() {
            return new UserContentMessage {
                UserName = UserName,
                Content = Content
            };
        }

        string content_ = "";

        public string Content {
            get { return content_; }
            set {
                content_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        public override string ToString() {
            return String.Empty;
        }

        public static bool operator !=(UserContentMessage left, UserContentMessage right) {
            return !(left == right);
        }

        public static bool operator ==(UserContentMessage left, UserContentMessage right) {
            if (ReferenceEquals(left, right)) {
                return true;
            }
            if (ReferenceEquals(left, null)) {
                return false;
            }
            if (ReferenceEquals(right, null)) {
                return false;
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Hashes whichever of the two strings are non-empty, then mixes with hash ^= hash * 31
        /// like the other types.
        /// </summary>
        public override int GetHashCode() {
            int hash = 1;
            if (UserName.Length != 0) hash ^= UserName.GetHashCode();
            if (Content.Length != 0) hash ^= Content.GetHashCode();
            hash ^= hash * 31;
            return hash;
        }

        public override bool Equals(object other) {
            return Equals(other as UserContentMessage);
        }

        public bool Equals(UserContentMessage other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (UserName != other.UserName) return false;
            if (Content != other.Content) return false;
            return true;
        }
    }
}
